/*
 * Holds the loaded scenario, current room and localized string table; LoadScenarioData must
 * succeed before LoadRoomData, which returns false while no scenario is loaded.
 */
using Obrerix.Model;

public class StaticState
{
	public RoomModel CurrentRoomData { get; private set; }
	public ScenarioModel ScenarioData { get; private set; }
	public EasyScript.StringTable StringTable { get; private set; }

	public string GetString(string key)
	{
		return StringTable.GetString(key);
	}

	public void Dispose()
	{
		ScenarioData = null;
		CurrentRoomData = null;
		StringTable = null;
	}

	public bool LoadRoomData(string roomId)
	{
		if(ScenarioData == null)
			return false;
		CurrentRoomData = EngineLoader.LoadRoom(ScenarioData, roomId);
		return CurrentRoomData != null;
	}

	public bool LoadScenarioData(string directory)
	{
		ScenarioData = EngineLoader.LoadScenario(directory);
		if(ScenarioData == null)
			return false;
		// The table is built from this directory's localization in the global language; a failed
		// scenario load leaves the previous table in place.
		StringTable = new EasyScript.StringTable(EngineLoader.LoadLocalization(directory, Global.Instance.Language));
		StringTable.Debug = false;
		return true;
	}
}
