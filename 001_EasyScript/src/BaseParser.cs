/*
 * Base for recursive-descent parsers over a token list made by the lexer. A subclass calls
 * BeginParse, then reads tokens with LookAhead and consumes them with Match, and finally calls
 * EndParse to drop the list. The parser keeps only a cursor into the list. The Current* properties
 * describe the token that has not yet been consumed, so errors point at the offending token.
 */
using System;
using System.Collections.Generic;

namespace EasyScript {
    public abstract class BaseParser {
        /// <summary>
        /// These read the next unconsumed token, so reading one past the end of the list throws the
        /// end-of-file error.
        /// </summary>
        protected int CurrentColumn => LookAheadToken(amount: 1).Position.Column;
        protected string CurrentFile { get; private set; }
        protected int CurrentIndex => LookAheadToken(amount: 1).Position.Index;
        protected int CurrentLine => LookAheadToken(amount: 1).Position.Line;
        int index;
        IList<Token> tokens;
        protected void BeginParse(IList<Token> tokens, string file) {
            this.tokens = tokens;
            index = 0;
            CurrentFile = file ?? string.Empty;
        }
        protected void EndParse() {
            this.tokens = null;
            index = 0;
            CurrentFile = string.Empty;
        }
        /// <summary>
        /// amount is 1-based: LookAhead(1) is the current token and LookAhead(2) the one after it.
        /// Nothing is consumed.
        /// </summary>
        protected string LookAhead(int amount) => LookAheadToken(amount).Type;
        protected string Match(string type) {
            var token = LookAheadToken(amount: 1);
            // On a type mismatch nothing is consumed and the error carries the position of the
            // unexpected token.
            if (token.Type != type) { throw new CompileException($"Expecting {type} but found {token.Type}", this.CurrentFile, this.CurrentLine, this.CurrentColumn, this.CurrentIndex); }
            Consume();
            return token.Value;
        }
        private void Consume() => this.index += 1;
        private Token LookAheadToken(int amount) {
            if (index + amount - 1 >= tokens.Count) { throw new CompileException("Unexpected end of file found", this.CurrentFile, 1, 0, 0); }
            return tokens[index + amount - 1];
        }
    }
}
