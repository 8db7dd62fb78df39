using EasyScript;
using Obrerix.Model;
using UnityEngine;

/// <summary>
/// What the player changed in a scenario: items, journal, scores, script variables, progress,
/// room and camera. Saved through <see cref="SaveGame"/> under the scenario's id, the id the
/// menu's <see cref="ScenarioInfo"/> reads the progress back with.
/// </summary>
public class DynamicState
{
    public DynamicState(ScenarioModel scenario)
    {
        SaveId = scenario.Id;
        Inventory = new Inventory(scenario);
        Journal = new Journal();
        Scores = new Scores(scenario);
        VirtualMachine = new VirtualMachine();
        CurrentRoom = scenario.StartingRoom;
    }

    public string SaveId { get; private set; }
    public Inventory Inventory { get; private set; }
    public Journal Journal { get; private set; }
    public Scores Scores { get; private set; }

    // The one machine the scenario's scripts and the minigames share their variables in.
    public VirtualMachine VirtualMachine { get; private set; }

    public float Progress { get; set; }
    public string CurrentRoom { get; set; }
    public Vector2 CameraPosition { get; set; }
    public bool IsStartingNewGame { get; set; }
    public bool JustLoadedTheGame { get; set; }

    public void Save()
    {
        if (Global.EnableSaves) {
            SaveGame.Save(SaveId, this);
        }
    }

    public void DeleteSave()
    {
        SaveGame.DeleteSave(SaveId);
    }
}
