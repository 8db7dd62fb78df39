/*
 * Defines the language's tokens by registering, in order, a token name, a regular expression and a
 * flag with the base lexer. The comment and whitespace rules are the only ones with the flag set
 * to true.
 */
namespace EasyScript
{
    public class EasyLexer : BaseLexer
    {
        public EasyLexer()
        {
            AddRule("comment", "(/\\*([^*]|[\\r\\n]|(\\*+([^*/]|[\\r\\n])))*\\*+/)|(//.*)", true);
            // The \b boundaries stop keywords from matching inside longer words, so gotoX does not
            // match this rule.
            AddRule("goto", "\\bgoto\\b", false);
            AddRule("if", "\\bif\\b", false);
            AddRule("else", "\\belse\\b", false);
            AddRule("do", "\\bdo\\b", false);
            AddRule("while", "\\bwhile\\b", false);
            AddRule("break", "\\bbreak\\b", false);
            AddRule("exit", "\\bexit\\b", false);
            AddRule("null", "\\bnull\\b", false);
            AddRule("bool", "\\b(true|false)\\b", false);
            // Digits with an optional fraction; there is no sign or exponent, so a leading minus
            // is not part of the number pattern.
            AddRule("number", "[0-9]+(\\.[0-9]+)?", false);
            // Word characters followed by a colon, such as start:, form a single label token.
            AddRule("label", "\\w+\\:", false);
            AddRule("id", "\\w+", false);
            // The lazy .*? stops at the first closing quote, and . excludes newlines, so a string
            // cannot span lines or contain a quote.
            AddRule("lstring", "@\"(.*?)\"", false);
            AddRule("string", "\"(.*?)\"", false);
            
            AddRule("&&", "\\&\\&", false);
            AddRule("||", "\\|\\|", false);
            AddRule("==", "==", false);
            AddRule("!=", "!=", false);
            AddRule(">=", ">=", false);
            AddRule("<=", "<=", false);
            AddRule(">", ">", false);
            AddRule("<", "<", false);
            AddRule("!", "\\!", false);
            AddRule(",", ",", false);
            AddRule(";", ";", false);
            AddRule("=", "=", false);
            AddRule("+", "\\+", false);
            AddRule("-", "\\-", false);
            AddRule("*", "\\*", false);
            AddRule("/", "\\/", false);
            AddRule("%", "\\%", false);
            AddRule("(", "\\(", false);
            AddRule(")", "\\)", false);
            AddRule("{", "\\{", false);
            AddRule("}", "\\}", false);
            AddRule("[", "\\[", false);
            AddRule("]", "\\]", false);
            AddRule("space", "[ \\t\\v\\n\\f]+", true);
            // Catch-all rule: any single character except newline yields an invalid token.
            AddRule("invalid", ".", false);
        }
    }
}
