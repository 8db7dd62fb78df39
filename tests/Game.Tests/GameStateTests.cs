/*
 * Builds a one-room scenario in a temporary folder that Engine.ResourcesPath points at, then loads
 * it through EngineLoader, and saves a DynamicState and reads it back through SaveGame. xUnit
 * makes a new instance for each test, so each test gets its own folder, and Dispose resets the
 * engine and deletes it. The Engine collection keeps these tests from running alongside the other
 * engine tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using EasyScript;
using Obrerix.Model;
using Obrerix.Serialization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class GameStateTests : System.IDisposable
    {
        private const string Scenario = @"<ScenarioModel Id=""t"" StartingRoom=""hall"">
  <Item Id=""key"" />
  <Challenge Id=""quiz"" Weight=""1"" />
</ScenarioModel>";

        private const string Room = @"<RoomModel Id=""hall"" Image=""hall"">
  <Region Id=""door"" X=""10"" Y=""20"" Width=""30"" Height=""40"" />
  <Doodad Id=""cat"" />
</RoomModel>";

        /// <summary>
        /// A random name keeps each instance's files apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "state-tests-" + Path.GetRandomFileName());

        public GameStateTests()
        {
            Engine.Reset();
            Engine.ResourcesPath = folder;
            Engine.PrefsPath = Path.Combine(folder, "prefs.json");
            Write("scenario.xml", Scenario);
            Write("rooms/hall.xml", Room);
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(folder, true);
        }

        private void Write(string name, string text)
        {
            Write(name, Encoding.UTF8.GetBytes(text));
        }

        private void Write(string name, byte[] content)
        {
            // Files go under Scenarios/t, matching the scenario Id t.
            var path = Path.Combine(folder, "Scenarios/t", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
        }

        [Fact]
        public void LoadsTheScenarioAndRoomWithTheirScripts()
        {
            // Scripts sit under scripts/: one for the scenario, one named after the room, and one
            // per entity in a folder named after the room.
            Write("scripts/scenario.txt", "started = true;");
            Write("scripts/hall.txt", "entered = true;");
            // The include "common.es" is expected to resolve to this file with .txt added.
            Write("scripts/common.es.txt", "y = 41;");
            Write("scripts/hall/door.txt", "#include \"common.es\"\nanswer = y + 1;\ngreeting = @\"Hello\";");
            // The cat's script does not compile, so its entity is expected to load with no
            // extension.
            Write("scripts/hall/cat.txt", "broken = ;");
            Write("strings/pt.mo", ModelTests.BuildMo("", "", "Hello", "Olá"));

            var scenario = EngineLoader.LoadScenario("t");
            var room = EngineLoader.LoadRoom(scenario, "hall");

            Assert.Equal("t", scenario.File);
            Assert.IsType<ScriptableExtension>(scenario.Extension);
            Assert.IsType<ScriptableExtension>(room.Extension);
            Assert.Same(scenario, room.Scenario);
            Assert.Null(room.RoomEntities[1].Extension);
            // A room with no file loads as null.
            Assert.Null(EngineLoader.LoadRoom(scenario, "cellar"));

            var vm = new VirtualMachine();
            vm.SetStringTable(new StringTable(EngineLoader.LoadLocalization("t", "pt")));
            vm.ExecuteImmediate(((ScriptableExtension)room.RoomEntities[0].Extension).Script);
            // The door script reads y 41 from the included part and adds 1.
            Assert.Equal(42d, vm.GetVar("answer"));
            // The greeting is looked up in the localization loaded from the .mo file.
            Assert.Equal("Olá", vm.GetVar("greeting"));
        }

        [Fact]
        public void TheSaveIsReadBackUnderTheScenarioId()
        {
            var scenario = ScenarioSerializer.FromXml(Scenario);
            var state = new DynamicState(scenario) { Progress = 0.5f, CurrentRoom = "cellar", CameraPosition = new Vector2(10, 20) };
            state.VirtualMachine.SetVar("met", true);
            state.VirtualMachine.SetVar("count", 2d);
            state.VirtualMachine.SetVar("name", "Ana");
            state.Inventory.AddItem("key");
            state.Journal.Add("Found a key");
            state.Scores.SetScore("quiz", 0.75f);
            // The state holds a variable of each kind, an item, a journal entry and a score, so
            // the read-back covers each part.
            state.Save();

            Engine.PrefsPath = Engine.PrefsPath;
            var info = new ScenarioInfo("t", "t");
            // The saved progress is read back by scenario id without loading the whole state.
            Assert.Equal(0.5f, info.Progress);

            var loaded = new DynamicState(scenario) { IsStartingNewGame = true };
            SaveGame.Load("t", loaded);
            // Loading clears the new-game flag and marks the state as just loaded.
            Assert.False(loaded.IsStartingNewGame);
            Assert.True(loaded.JustLoadedTheGame);
            Assert.Equal("cellar", loaded.CurrentRoom);
            Assert.Equal(20f, loaded.CameraPosition.y);
            // Variables come back with their types: bool, double and string.
            Assert.Equal(new Dictionary<string, object> { { "met", true }, { "count", 2d }, { "name", "Ana" } }, loaded.VirtualMachine.GetVariables());
            Assert.True(loaded.Inventory.HasItem("key"));
            Assert.Equal(new[] { "Found a key" }, loaded.Journal.Entries);
            Assert.Equal(0.75f, loaded.Scores.GetScoreTotal());

            loaded.DeleteSave();
            // The same ScenarioInfo now reads no progress, so it does not keep a copy from when it
            // was made.
            Assert.Null(info.Progress);
        }
    }
}
