/*
 * Token data passed from the lexer to the parser: a type name, the exact matched text, and where
 * it began. Each ToString output is meant for diagnostics.
 */
namespace EasyScript {
    public class Token {
        /// <summary>
        /// Line is 1-based, Column is 0-based, and Index is an offset into the lexer's normalized
        /// source.
        /// </summary>
        public TokenPosition Position { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public override string ToString() => "[" + this.Type + " \"" + this.Value + "\"]";
    }
    public class TokenPosition {
        public int Column { get; set; }
        public int Index { get; set; }
        public int Line { get; set; }
        public override string ToString() => "Line: " + this.Line + " Column: " + this.Column;
    }
}
