/*
 * One lexer rule: the token type it produces, the pattern it matches, and whether matches are
 * dropped from the output instead of being emitted.
 */
using System.Text.RegularExpressions;

namespace EasyScript {
    public class LexerRule {
        public bool Ignore { get; set; }
        public Regex Regex { get; set; }
        public string Type { get; set; }
    }
}
