/*
 * Holds per-challenge scores for one scenario and turns them into weighted averages. Only ids of
 * challenges defined in the scenario are accepted or reported. By default SetScore keeps the first
 * score set for a challenge, and SaveGame's load passes overwrite to restore saved values.
 * GetScoreTag averages over the challenges that carry a given tag, GetScoreTotal averages over all
 * of them, and ToString prints the total, each challenge and each tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obrerix.Model;
using UnityEngine;

public class Scores
{
    private readonly Dictionary<string, float> entries = new Dictionary<string, float>();
    private readonly ScenarioModel scenario;

    public Scores(ScenarioModel scenarioData)
    {
        scenario = scenarioData;
    }

    /// <summary>
    /// Exposes the live dictionary, which SaveGame reads to write score records.
    /// </summary>
    public Dictionary<string, float> Entries { get { return entries; } }

    public void Clear()
    {
        this.Entries.Clear();
    }

    public List<ChallengeModel> GetChallenges()
    {
        return scenario.Challenges;
    }

    public float GetScoreChallenge(string id)
    {
        // Unknown challenge ids and challenges not yet scored both count as 0.
        if (!IsChallenge(id)) {
            return 0f;
        }

        float score;
        return Entries.TryGetValue(id, out score) ? score : 0f;
    }

    public float GetScoreTag(string tag)
    {
        float totalValue = 0f;
        float totalWeight = 0f;

        foreach (var challenge in GetChallenges()) {
            // If the tag was provided, skip challenges without that tag.
            if (!string.IsNullOrEmpty(tag) && !challenge.Tags.Contains(tag)) {
                continue;
            }

            // Unscored challenges add their weight with a score of 0, which lowers the average.
            var value = GetScoreChallenge(challenge.Id);

            totalValue += value * challenge.Weight;
            totalWeight += challenge.Weight;
        }

        // Example: weights 2 and 1 with scores 1 and 0.4 give (2 + 0.4) / 3 = 0.8; no matching
        // challenges, or a total weight of 0, gives 0.
        return totalWeight > 0 ? totalValue / totalWeight : 0f;
    }

    public float GetScoreTotal()
    {
        // A null tag passes the tag filter for every challenge.
        return GetScoreTag(null);
    }

    public List<string> GetTags()
    {
        // Each tag appears once even when several challenges share it.
        return scenario.Challenges.SelectMany(challenge => challenge.Tags).Distinct().ToList();
    }

    public bool HasScore(string id)
    {
        if (!IsChallenge(id)) {
            // Logs the id before reporting false for ids outside the scenario's challenges.
            Debug.Log("Challenge with invalid id: " + id);
            return false;
        }

        return Entries.ContainsKey(id);
    }

    public bool IsChallenge(string id)
    {
        return GetChallenge(id) != null;
    }

    public void SetScore(string id, float value, bool overwrite = false)
    {
        if (!IsChallenge(id)) {
            return;
        }

        // overwrite replaces an existing score; without it, the first score set for a challenge
        // stays.
        if (overwrite) {
            Entries[id] = value;
        } else {
            if (!Entries.ContainsKey(id)) {
                // Only add if not already present.
                Entries[id] = value;
            }
        }
    }

    public override string ToString()
    {
        var builder = new StringBuilder();

        builder.AppendLine("======================");
        builder.AppendLine("Total: " + GetScoreTotal());
        builder.AppendLine("======================");

        foreach (var challenge in GetChallenges()) {
            var score = GetScoreChallenge(challenge.Id);
            builder.AppendLine(challenge.Id + ": " + score);
        }

        builder.AppendLine("======================");

        foreach (var tag in GetTags()) {
            var score = GetScoreTag(tag);
            builder.AppendLine(tag + ": " + score);
        }

        builder.AppendLine("======================");
        return builder.ToString();
    }

    private ChallengeModel GetChallenge(string id)
    {
        return scenario.Challenges.Find(challenge => challenge.Id == id);
    }
}
