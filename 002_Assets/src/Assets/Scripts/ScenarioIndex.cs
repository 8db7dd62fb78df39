/*
 * Serialized list of scenarios with a DefaultScenario number, where each scenario reports its save
 * progress by using its Id as the save key.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScenarioIndex : ScriptableObject
{
    public int DefaultScenario;

    public List<ScenarioInfo> Scenarios = new List<ScenarioInfo>();
}

[System.Serializable]
public class ScenarioInfo
{
    public string Id;
    public string Path;
    public LocalizedString Description;
    public string Thumbnail;

    public ScenarioInfo(string id, string path)
    {
        this.Id = id;
        this.Path = path;
    }

    /// <summary>
    /// Reads and parses the save on every access; null means no save exists.
    /// </summary>
    public float? Progress { get { return SaveGame.GetProgress(Id); } }
}
