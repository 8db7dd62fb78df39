/*
 * Reads and writes gettext translation data: CreatePOT writes a template with one escaped msgid
 * and an empty msgstr per string, and ParseMO reads a compiled binary catalog into a dictionary
 * from original to translation.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Obrerix.Serialization
{
    public static class Localization
    {
        public static string CreatePOT(IEnumerable<string> values)
        {
            var pot = new StringBuilder();
            foreach (var value in values)
            {
                // Backslashes are doubled first so the escapes added for quotes and line breaks
                // are not doubled again; for example, say "hi" becomes msgid "say \"hi\"".
                pot.AppendLine("msgid \"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"");
                pot.AppendLine("msgstr \"\"");
                pot.AppendLine();
            }
            return pot.ToString();
        }

        public static Dictionary<string, string> ParseMO(Stream stream)
        {
            var dic = new Dictionary<string, string>();
            using (var reader = new BinaryReader(stream))
            {
                // Skips the 4-byte magic number and the 4-byte revision to reach the string count
                // and the offsets of the original and translation tables.
                reader.BaseStream.Position = 8;
                var count = reader.ReadUInt32();
                var originalTable = reader.ReadUInt32();
                var translationTable = reader.ReadUInt32();

                // Starts at 1, skipping entry 0, which gettext uses for the header with an empty
                // msgid; each table entry is 8 bytes, a length and then an offset.
                for (var i = 1; i < count; i++)
                {
                    reader.BaseStream.Position = originalTable + i * 8;

                    var originalLength = reader.ReadUInt32();
                    var originalOffset = reader.ReadUInt32();

                    reader.BaseStream.Position = translationTable + i * 8;

                    var translationLength = reader.ReadUInt32();
                    var translationOffset = reader.ReadUInt32();

                    var original = ReadUTF8String(reader, originalOffset, originalLength);
                    var translation = ReadUTF8String(reader, translationOffset, translationLength);
                    // A repeated original keeps its last translation.
                    dic[original] = translation;
                }
            }
            return dic;
        }

        private static string ReadUTF8String(BinaryReader reader, uint offset, uint count)
        {
            reader.BaseStream.Position = offset;
            var bytes = reader.ReadBytes((int) count);
            var text = Encoding.UTF8.GetString(bytes);
            // Trailing NUL bytes are removed.
            return text.TrimEnd('\0');
        }
    }
}
