/*
 * Quiz questions are kept as serializable data, each with a location, latitude and longitude
 * tolerances, an image, text and tags, inside a ScriptableObject asset that also holds a count
 * limit and per-tag and shuffle flags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MinigameGeo {
  [System.Serializable]
  public class GeoQuestionData {
    public GeoCoordinate Location = new GeoCoordinate();
    public float ToleranceLatitude;
    public float ToleranceLongitude;
    public Texture2D Texture;
    public string Text;

    /// <summary>
    /// Comma separated tags; with <see cref="GeoQuizData.OnePerTag"/> one question is asked per tag.
    /// </summary>
    public string Tags;

    public List<string> GetTags() {
      if (string.IsNullOrEmpty(Tags)) {
        return new List<string>();
      }
      // Tags are trimmed, and empty or repeated ones are dropped, so " a, b,,a " gives ["a", "b"].
      // Matching is case-sensitive.
      return Tags.Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).Distinct().ToList();
    }
  }

  public class GeoQuizData : ScriptableObject {
    public int CountLimit;
    public bool OnePerTag;
    public List<GeoQuestionData> Questions = new List<GeoQuestionData>();
    public bool Shuffle;
  }
}
