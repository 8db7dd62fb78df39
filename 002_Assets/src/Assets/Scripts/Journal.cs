/*
 * Collects journal text entries in insertion order and renders them as a numbered list.
 */
using System.Collections.Generic;
using System.Text;

public class Journal
{
    private readonly List<string> entries = new List<string>();

    public IEnumerable<string> Entries { get { return entries; } }

    public string Text
    {
        get
        {
            var builder = new StringBuilder();

            for (int i = 0; i < entries.Count; i++) {
                // Numbering starts at 1: entries "a" and "b" give "(1) - a" and "(2) - b", each on
                // its own line.
                builder.AppendLine(string.Format("({0}) - {1}", i + 1, entries[i]));
            }

            return builder.ToString();
        }
    }

    public void Add(string text)
    {
        entries.Add(text);
    }
}
