/*
 * Stores a game state in PlayerPrefs as one string under the save id. Save flattens progress,
 * room, camera, script variables, inventory, journal and scores into SaveEntry records, each
 * written as four fields joined by Separator, with records joined by LineSeparator. The string
 * constructor splits this back apart, and Load replays each record onto a DynamicState according
 * to its Name. GetProgress parses a save only to read its Progress record, so progress can be
 * shown without loading the game, and numbers pass through the invariant culture both ways so
 * saves read back the same under any locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class SaveGame
{
    public SaveGame()
    {
        Entries = new List<SaveEntry>();
    }

    public SaveGame(string fakeXml)
    {
        Entries = new List<SaveEntry>();

        // Empty pieces are dropped, so an empty save string yields no entries.
        var lines = fakeXml.Split(new[] { SaveEntry.LineSeparator }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var line in lines) {
            var entry = new SaveEntry();
            entry.FromString(line);
            Entries.Add(entry);
        }
    }

    public List<SaveEntry> Entries { get; set; }

    public static void Clear()
    {
        PlayerPrefs.DeleteAll();
    }

    public static void DeleteSave(string saveId)
    {
        PlayerPrefs.DeleteKey(saveId);
    }

    
    /// <summary>
    /// Returns the save progress.
    /// If there is no save, it will return null.
    /// </summary>
    public static float? GetProgress(string saveId)
    {
        // A missing key and a null string both give null, meaning no save; a save without a
        // Progress record gives 0.
        if (PlayerPrefs.HasKey(saveId) == false) {
            return null;
        }

        var xml = PlayerPrefs.GetString(saveId, null);

        if (xml == null) {
            return null;
        }     

        var save = new SaveGame(xml);

        foreach (var entry in save.Entries) {
            if (entry.Name == "Progress") {
                // The first Progress record wins; Save writes exactly one.
                return float.Parse(entry.Value1, CultureInfo.InvariantCulture);
            }
        }

        return 0;
    }

    public static void Load(string id, DynamicState state)
    {
        if (PlayerPrefs.HasKey(id) == false) {
            return;
        }

        var xml = PlayerPrefs.GetString(id, null);

        if (xml == null) {
            return;
        }     

        var save = new SaveGame(xml);

        // Scores and variables are cleared before replay so only saved values remain, and the two
        // flags mark the state as resumed rather than new.
        state.Scores.Clear();
        state.VirtualMachine.ClearVariables();
        state.IsStartingNewGame = false;
        state.JustLoadedTheGame = true;

        foreach (var entry in save.Entries) {
            if (entry.Name == "Camera") {
                var x = float.Parse(entry.Value1, CultureInfo.InvariantCulture);
                var y = float.Parse(entry.Value2, CultureInfo.InvariantCulture);

                state.CameraPosition = new Vector2(x, y);
            } else if (entry.Name == "Room") {
                state.CurrentRoom = entry.Value1;
            } else if (entry.Name == "Var") {
                // Var records whose Type matches none of these four are skipped.
                if (entry.Type == "null") {
                    state.VirtualMachine.SetVar(entry.Value1, null);
                } else if (entry.Type == "bool") {
                    // bool.Parse accepts the "True" and "False" text that Convert.ToString writes
                    // for bools.
                    state.VirtualMachine.SetVar(entry.Value1, bool.Parse(entry.Value2));
                } else if (entry.Type == "number") {
                    state.VirtualMachine.SetVar(entry.Value1, double.Parse(entry.Value2, CultureInfo.InvariantCulture));
                } else if (entry.Type == "string") {
                    state.VirtualMachine.SetVar(entry.Value1, entry.Value2);
                }
            } else if (entry.Name == "Progress") {
                state.Progress = float.Parse(entry.Value1, CultureInfo.InvariantCulture);
            } else if (entry.Name == "Item") {
                // Value2 carries the description, which AddItem applies to the scenario item.
                state.Inventory.AddItem(entry.Value1, entry.Value2);
            } else if (entry.Name == "Journal") {
                state.Journal.Add(entry.Value1);
            } else if (entry.Name == "Score") {
                // Passing overwrite lets the saved value replace any score already present, while
                // SetScore ignores ids that are not challenges of the scenario.
                state.Scores.SetScore(entry.Value1, float.Parse(entry.Value2, CultureInfo.InvariantCulture), true);
            }
        }
    }

    public static void Save(string id, DynamicState state)
    {
        // Without an id there is no key to write under, so nothing is saved.
        if (string.IsNullOrEmpty(id)) {
            return;
        }

        var save = new SaveGame();

        save.AddProgressEntry(state.Progress);
        save.AddRoomEntry(state.CurrentRoom);
        save.AddCameraEntry(state.CameraPosition);

        foreach (var item in state.VirtualMachine.GetVariables()) {
            save.AddVarEntry(item.Key, item.Value);
        }

        // Items comes from Inventory, which leaves out ids not found in the scenario.
        foreach (var item in state.Inventory.Items) {
            save.AddItemEntry(item.Id, item.Description);
        }

        foreach (var item in state.Journal.Entries) {
            save.AddJournalEntry(item);
        }

        foreach (var item in state.Scores.Entries) {
            save.AddScoreEntry(item.Key, item.Value);
        }

        // Example: progress 0.5 becomes "Progress<[-]><[-]>0.5<[-]>", with an empty Type and
        // Value2, and the records are then joined with "<[L-N]>".
        var xml = string.Join(SaveEntry.LineSeparator, save.Entries.Select(entry => entry.ToString()).ToArray());
        PlayerPrefs.SetString(id, xml);
    }

    private void AddCameraEntry(Vector2 position)
    {
        Entries.Add(new SaveEntry
        {
            Name = "Camera",
            Value1 = position.x.ToString(CultureInfo.InvariantCulture),
            Value2 = position.y.ToString(CultureInfo.InvariantCulture)
        });
    }

    private void AddItemEntry(string id, string description)
    {
        Entries.Add(new SaveEntry { Name = "Item", Value1 = id, Value2 = description });
    }

    private void AddJournalEntry(string text)
    {
        Entries.Add(new SaveEntry { Name = "Journal", Value1 = text });
    }

    private void AddProgressEntry(float value)
    {
        Entries.Add(new SaveEntry
        {
            Name = "Progress",
            Value1 = value.ToString(CultureInfo.InvariantCulture),
        });
    }

    private void AddRoomEntry(string id)
    {
        Entries.Add(new SaveEntry { Name = "Room", Value1 = id });
    }

    private void AddScoreEntry(string id, float value)
    {
        Entries.Add(new SaveEntry { Name = "Score", Value1 = id, Value2 = value.ToString(CultureInfo.InvariantCulture) });
    }

    private void AddVarEntry(string name, object value)
    {
        var entry = new SaveEntry();

        entry.Name = "Var";
        entry.Value1 = name;

        // Only non-null values get text; null keeps Value2 empty and is marked by the Type "null"
        // instead.
        if (value != null) {
            entry.Value2 = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // Doubles, strings and bools get a Type, and any other value keeps an empty Type, which
        // Load skips.
        if (value == null) {
            entry.Type = "null";
        } else if (value is double) {
            entry.Type = "number";
        } else if (value is string) {
            entry.Type = "string";
        } else if (value is bool) {
            entry.Type = "bool";
        }

        Entries.Add(entry);
    }

    /// <summary>
    /// One record of a save: Name selects how Load treats it, Type is used only by Var records, and
    /// Value1 and Value2 hold its data.
    /// </summary>
    public class SaveEntry
    {
        public const string Separator = "<[-]>";
        public const string LineSeparator = "<[L-N]>";

        public SaveEntry()
        {
            // Fields start empty rather than null so every record carries four fields.
            Name = string.Empty;
            Type = string.Empty;
            Value1 = string.Empty;
            Value2 = string.Empty;
        }

        public string Name { get; set; }
        public string Type { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }

        public override string ToString()
        {
            // Null fields are written as empty text so the record keeps its four-field shape.
            return (Name ?? string.Empty) + Separator + (Type ?? string.Empty) + Separator + (Value1 ?? string.Empty) + Separator + (Value2 ?? string.Empty);
        }

        public void FromString(string input)
        {
            // Expects the four fields written by ToString; StringSplitOptions.None keeps empty
            // fields so their positions stay aligned.
            var parts = input.Split(new[] { Separator }, StringSplitOptions.None);

            this.Name = parts[0] ?? string.Empty;
            this.Type = parts[1] ?? string.Empty;
            this.Value1 = parts[2] ?? string.Empty;
            this.Value2 = parts[3] ?? string.Empty;
        }
    }
}
