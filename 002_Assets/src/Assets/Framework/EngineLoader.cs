// Loads the scenario data from Resources. A scenario lives in its own directory, the
// ScenarioInfo.Path of the scenario index ("<dir>" below); paths are Resources paths
// (without the file extension):
//
//   Scenarios/<dir>/scenario                  the ScenarioModel XML (its Id is the save id, so it
//                                             must be the index's ScenarioInfo.Id)
//   Scenarios/<dir>/rooms/<roomId>            a RoomModel XML, one per room, named by its Id
//   Scenarios/<dir>/scripts/scenario          EasyScript run once when a new game starts
//   Scenarios/<dir>/scripts/<roomId>          EasyScript run each time the room is built
//   Scenarios/<dir>/scripts/<roomId>/<id>     EasyScript of the room entity <id> (doodad, button,
//                                             region or text), run when it is tapped or dropped
//   Scenarios/<dir>/scripts/<name>            the text put in place of an #include "<name>"
//   Scenarios/<dir>/strings/<lang>            the gettext .mo string table of a language (binary);
//                                             none for the language the scripts are written in
//   Scenarios/<dir>/sounds/<id>               an audio clip, by the id the scripts play it with
//   Scenarios/<dir>/sheets/scenario           sprite sheet of the item images
//   Scenarios/<dir>/sheets/<roomId>           sprite sheet of a room: its background and the
//                                             animation frames of its entities
//   Gui/gui, Gui/instructions                 the GUI and the help pages sprite sheets
//
// Scripts are text assets, compiled when their room is loaded; a missing script means the
// scenario, room or entity has none. The models hold them as a ScriptableExtension.

using System;
using System.Collections.Generic;
using System.IO;
using EasyScript;
using Obrerix.Model;
using Obrerix.Serialization;
using UnityEngine;

public static class EngineLoader
{
    private const string ScenariosFolder = "Scenarios/";

    public static SpriteSheet LoadGuiSpriteSheet()
    {
        return SpriteSheet.Load("Gui/gui");
    }

    public static SpriteSheet LoadInstructionSpriteSheet()
    {
        return SpriteSheet.Load("Gui/instructions");
    }

    public static Dictionary<string, string> LoadLocalization(string directory, string language)
    {
        var asset = Resources.Load<TextAsset>(GetPath(directory, "strings/" + language));
        if (asset == null) {
            return null;
        }

        using (var stream = new MemoryStream(asset.bytes)) {
            return Localization.ParseMO(stream);
        }
    }

    public static RoomModel LoadRoom(ScenarioModel scenario, string roomId)
    {
        var room = Deserialize(GetPath(scenario.File, "rooms/" + roomId), xml => RoomSerializer.FromXml(scenario, xml));
        if (room == null) {
            return null;
        }

        room.Extension = LoadScript(scenario.File, roomId);
        foreach (var entity in room.RoomEntities) {
            entity.Extension = LoadScript(scenario.File, roomId + "/" + entity.Id);
        }
        return room;
    }

    public static AudioClip LoadSound(ScenarioModel scenario, string id)
    {
        return Resources.Load<AudioClip>(GetPath(scenario.File, "sounds/" + id));
    }

    public static SpriteSheet LoadRoomSheet(RoomModel room)
    {
        return SpriteSheet.Load(GetPath(room.Scenario.File, "sheets/" + room.Id));
    }

    public static ScenarioModel LoadScenario(string directory)
    {
        var scenario = Deserialize(GetPath(directory, "scenario"), xml => ScenarioSerializer.FromXml(xml));
        if (scenario == null) {
            return null;
        }

        scenario.File = directory;
        scenario.Extension = LoadScript(directory, "scenario");
        return scenario;
    }

    public static SpriteSheet LoadScenarioSheet(ScenarioModel scenario)
    {
        return SpriteSheet.Load(GetPath(scenario.File, "sheets/scenario"));
    }

    private static T Deserialize<T>(string path, Func<string, T> fromXml) where T : class
    {
        var xml = LoadText(path);
        if (xml == null) {
            Debug.Log("Missing scenario data: " + path);
            return null;
        }

        try {
            return fromXml(xml);
        } catch (InvalidOperationException e) {
            Debug.Log(path + ": " + (e.InnerException ?? e).Message);
            return null;
        }
    }

    private static string GetPath(string directory, string name)
    {
        return ScenariosFolder + directory + "/" + name;
    }

    private static ScriptableExtension LoadScript(string directory, string name)
    {
        var path = GetPath(directory, "scripts/" + name);
        var code = LoadText(path);
        if (code == null) {
            return null;
        }

        var includes = new EasyPreProcessor(include => LoadText(GetPath(directory, "scripts/" + include)));
        var program = EasyProgram.FromEasy(code, path, includes, (message, file, line, column) =>
            Debug.Log(string.Format("{0}({1},{2}): {3}", file, line, column, message)));

        return program != null ? new ScriptableExtension { Script = program } : null;
    }

    private static string LoadText(string path)
    {
        var asset = Resources.Load<TextAsset>(path);
        return asset != null ? asset.text : null;
    }
}
