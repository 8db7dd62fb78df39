using UnityEngine;

/// <summary>
/// The scenario being played: its read-only data (<see cref="Static"/>) and what the player
/// changed in it (<see cref="Dynamic"/>). Kept under Global, so it outlives the scene loads
/// between the gameplay, the minigames and the results.
/// </summary>
public class GameState : MonoBehaviour
{
    public StaticState Static { get; private set; }
    public DynamicState Dynamic { get; private set; }

    public static GameState Create()
    {
        var gameObject = new GameObject("GameState");
        return gameObject.AddComponent<GameState>();
    }

    /// <summary>
    /// Loads the scenario in the directory, continues its save if there is one, else starts a
    /// new game in the starting room; then loads that room.
    /// </summary>
    public bool LoadScenario(string directory)
    {
        Static = new StaticState();
        if (!Static.LoadScenarioData(directory)) {
            return false;
        }

        var scenario = Static.ScenarioData;
        Dynamic = new DynamicState(scenario);
        Dynamic.VirtualMachine.SetStringTable(Static.StringTable);
        Dynamic.IsStartingNewGame = true;

        if (Global.EnableSaves) {
            SaveGame.Load(Dynamic.SaveId, Dynamic);
        }

        return LoadRoom(Dynamic.CurrentRoom);
    }

    public bool LoadRoom(string roomId)
    {
        if (!Static.LoadRoomData(roomId)) {
            return false;
        }

        Dynamic.CurrentRoom = roomId;
        return true;
    }

    private void OnDestroy()
    {
        if (Static != null) {
            Static.Dispose();
        }
    }
}
