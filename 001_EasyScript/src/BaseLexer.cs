/*
 * Turns source text into a flat list of tokens, using regular-expression rules that a subclass
 * registers through AddRule. InternalTokenize walks the text from left to right. At each position
 * it takes the first rule whose match begins exactly there, tracks the line and column as it goes,
 * and skips rules flagged Ignore. Tokenize collects every token into a list, so any lexing error
 * is thrown right away rather than on later enumeration. The token list always ends with a
 * synthetic "eof" token.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace EasyScript {
    public abstract class BaseLexer {
        /// <summary>
        /// Rules are tried in the order they were added, and the first one matching at the current
        /// index wins, even if a later rule would match a longer span.
        /// </summary>
        readonly List<LexerRule> rules = new List<LexerRule>();
        public IList<Token> Tokenize(string source, string file) => new List<Token>(InternalTokenize(source, file));
        protected void AddRule(string token, string regex, bool ignore = false) => rules.Add(new LexerRule { Type = token, Regex = new Regex(regex), Ignore = ignore });
        IEnumerable<Token> InternalTokenize(string source, string file) {
            // Trailing whitespace is dropped and CRLF is folded to LF, so every position reported
            // later is an index into this normalized string, not the caller's text.
            source = source.TrimEnd().Replace("\r\n", "\n");
            var currentIndex = 0;
            var currentLine = 1;
            // Lines count from 1 and columns from 0; the column resets to 0 after each newline.
            var currentColumn = 0;
            while (currentIndex < source.Length) {
                LexerRule matchedRule = null;
                var length = 0;
                foreach (var rule in rules) {
                    // Match scans forward from currentIndex, so a rule can succeed on text further
                    // on; the index check below only accepts a match that begins right at the
                    // current character.
                    var match = rule.Regex.Match(source, currentIndex);
                    if (match.Success && match.Index - currentIndex == 0) {
                        matchedRule = rule;
                        length = match.Length;
                        break;
                    }
                }
                // A rule typed "invalid" lets a subclass name text as an error on purpose; it is
                // reported the same way as text that no rule matches.
                if (matchedRule == null || matchedRule.Type == "invalid") {
                    var message = string.Format("Unrecognized symbol '{0}' at index {1} (line {2}, column {3}).", source[currentIndex], currentIndex, currentLine, currentColumn);
                    throw new CompileException(message, file, currentLine, currentColumn, currentIndex);
                }
                var matchStr = source.Substring(currentIndex, length);
                if (!matchedRule.Ignore) {
                    yield return new Token {
                        Type = matchedRule.Type,
                        Value = matchStr,
                        Position = new TokenPosition {
                            Line = currentLine,
                            Column = currentColumn, Index = currentIndex
                        }
                    };
                }
                foreach (var ch in matchStr) {
                    if (ch == '\n') {
                        currentLine += 1;
                        currentColumn = 0;
                        continue;
                    }
                    currentColumn += 1;
                }
                currentIndex += length;
            }
            // The end token's position is the one just past the last consumed character.
            yield return new Token {
                Type = "eof",
                Value = string.Empty,
                Position = new TokenPosition {
                    Line = currentLine,
                    Column = currentColumn, Index = currentIndex
                }
            };
        }
    }
}
