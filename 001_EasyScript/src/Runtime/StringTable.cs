/*
 * Looks up display text for localizable string keys, falling back to the key itself.
 */
using System.Collections.Generic;

namespace EasyScript {
    public class StringTable {
        /// <summary>
        /// When set, every returned string gets a "*" prefix, including fallbacks, so both
        /// translated and untranslated text show up as coming through the table.
        /// </summary>
        public bool Debug;
        readonly Dictionary<string, string> table;
        public StringTable(Dictionary<string, string> table) => this.table = table;
        public string GetString(string key) {
            var prefix = Debug ? "*" : string.Empty;
            // A missing table, a missing key, or an empty value all return the key. For example,
            // "hello" with no entry gives "hello", or "*hello" in debug mode.
            if (this.table == null) { return prefix + key; }
            if (this.table.TryGetValue(key, out var result)) {
                if (string.IsNullOrEmpty(result)) { return prefix + key; }
                return prefix + result;
            }
            return prefix + key;
        }
    }
}
