/*
 * Serializable data for the hangman quiz: the question list with its shuffle, count limit and
 * keyboard charset options, plus a table that makes several characters count as one letter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinigameHangingMan {
  [System.Serializable]
  public class CharEqTable {
    public List<CharEqTableEntry> EqualityList = new List<CharEqTableEntry>();

    /// <summary>
    /// Lowercases the character, finds the first entry whose ElementList holds it and returns the
    /// uppercased first character of that entry's Character; if no entry matches, the character
    /// comes back unchanged. ElementList strings must be lowercase single characters to match.
    /// </summary>
    public char SanitizeCharacter(char character) {
      foreach (CharEqTableEntry entry in EqualityList) {
        if (entry.ElementList.Contains(character.ToString().ToLowerInvariant()))
          return entry.Character.ToUpper()[0];
      }
      return character;
    }
  }

  [System.Serializable]
  public class CharEqTableEntry {
    public string Character;
    public List<string> ElementList = new List<string>();
  }

  [System.Serializable]
  public class HangmanQuestionData {
    public string Hint;
    public string Word;
  }

  public class HangmanQuizData : ScriptableObject {
    public int CountLimit;
    public CharEqTable EqTable;
    public List<HangmanQuestionData> Questions;
    public bool Shuffle;
    public string charset;
  }
}
