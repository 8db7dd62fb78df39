/*
 * Maps English GUI strings to LocalizedString entries: Initialize indexes the serialized list by
 * each entry's en text, and GetString returns the localized form, or the input unchanged when no
 * entry matches or Initialize has not run.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiTranslation : ScriptableObject
{
    public List<LocalizedString> strings = new List<LocalizedString>();
    private Dictionary<string, LocalizedString> lookup = new Dictionary<string, LocalizedString>();

    public string GetString(string original)
    {
        LocalizedString value;

        if (lookup.TryGetValue(original, out value)) {
            return value.GetLocalizedString();
        }

        return original;
    }

    public void Initialize()
    {
        lookup.Clear();

        foreach (var item in strings) {
            // Entries with empty English text are skipped, and for duplicate English text the
            // later entry wins.
            if (string.IsNullOrEmpty(item.en)) {
                continue;
            }

            lookup[item.en] = item;
        }
    }
}
