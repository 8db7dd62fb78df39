/*
 * Expands #include "name" directives by textual substitution before lexing, where names may
 * contain only letters, digits, dots and underscores. Each directive is replaced by the text the
 * include delegate returns for that name. It is removed if there is no delegate or the delegate
 * returns null. Included text is not rescanned for further directives.
 */
using System;
using System.Text.RegularExpressions;

namespace EasyScript
{
    public delegate string EasyIncludeDelegate(string name);

    public class EasyPreProcessor
    {
        public EasyPreProcessor(EasyIncludeDelegate includeDelegate)
        {
            this.includeDelegate = includeDelegate;
        }

        public virtual string Process(string code)
        {
            code = Regex.Replace(code, "#include \"([a-zA-Z0-9._]+)\"", delegate(Match match)
            {
                if (includeDelegate != null)
                {
                    string includeCode = includeDelegate(match.Groups[1].Value);
                    return includeCode ?? string.Empty;
                }
                return string.Empty;
            });
            return code;
        }

        private EasyIncludeDelegate includeDelegate;
    }
}
