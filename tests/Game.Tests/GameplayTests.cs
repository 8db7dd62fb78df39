/*
 * Plays the shipped scenario from the menu through the engine harness, as a player would. Play
 * goes through the language screen and the menu into the scenario, and when given save lines it
 * stores them under Fair in PlayerPrefs first, so the game continues that save; Met builds such
 * saves. Finish taps through speech and tooltips while scripts run, Until steps frames until
 * something shows, and Room dumps the room as text so tests can check positions, sizes and
 * animations. Var reads a script variable from the current game's state.
 */
using System;
using System.Linq;
using EasyScript;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The shipped scenario (Resources/Scenarios/Fair), played from the menu as a player would.
    [Collection("Engine")]
    public class GameplayTests : Played
    {
        /// <summary>
        /// Looked up on each use, as the game manager only exists once a scenario has been entered.
        /// </summary>
        private static GameManager Game
        {
            get { return Find<GameManager>(); }
        }

        // From the language screen through the menu into the scenario, continuing the save if given.
        private void Play(string language = "EN", float wait = 3, params string[] save)
        {
            Scenes.Start(prefs);
            Engine.Run(1.5f);
            // Six seconds let the menu come up after the language is chosen.
            Tap("btnOptLanguage" + language, 6);
            if (save.Length > 0)
            {
                // The save must be in place before the start button is tapped, or a new game
                // begins.
                PlayerPrefs.SetString("Fair", string.Join(SaveGame.SaveEntry.LineSeparator, save));
            }
            Tap("btnStartGame", 1.5f);
            Tap("ScenarioFrame0/Frame", wait);
        }

        private static string Entry(string name, string value1, string value2 = null, string type = null)
        {
            return new SaveGame.SaveEntry { Name = name, Type = type, Value1 = value1, Value2 = value2 }.ToString();
        }

        // A save that met the receptionist, in that room.
        private static string[] Met(string room, params string[] more)
        {
            // A save in the given room with the greeted flag set as a bool and the badge item
            // held.
            return new[] { Entry("Room", room), Entry("Var", "greeted", "True", "bool"), Entry("Item", "badge") }.Concat(more).ToArray();
        }

        private static void Press(string entity, bool held)
        {
            var centre = Player.Centre(RoomView.Find(entity).Value);
            // SetMouse counts y from the bottom, so the top-origin point is flipped.
            Engine.SetMouse(centre.x, Screen.height - centre.y, held);
            Engine.Step();
        }

        // Taps through speech and tooltips until the scripts are over, or the choices of that title show.
        private static void Finish(string choices = null)
        {
            // With no title given, the wait ends when the scripts stop; with one, it ends when
            // that text shows, even while the script still runs.
            Func<bool> done = () => choices == null ? !Game.Script.IsRunning : Player.Find(choices) != null;
            // At most 60 rounds, each a tap or half a second of running, bound the wait at about
            // 30 seconds.
            for (var i = 0; i < 60 && !done(); i++)
            {
                if (!Player.Tap("SpeechClick") && !Player.Tap("TooltipClick"))
                {
                    Engine.Run(0.5f);
                }
            }
            // On failure the message carries a dump of the screen.
            Assert.True(done(), Player.Dump());
        }

        private static void Drag(string entity, float x, float y)
        {
            var centre = Player.Centre(RoomView.Find(entity).Value);
            Player.Drag(centre.x, centre.y, x, y);
        }

        // Runs the game until the object of that name or text shows, for at most five seconds.
        private static void Until(string name)
        {
            for (var i = 0; i < 300 && Player.Find(name) == null; i++)
            {
                Engine.Step();
            }
            Shows(name);
        }

        private static string Room
        {
            get { return RoomView.Dump(); }
        }

        private static string Text(string name)
        {
            var label = Player.Find(name);
            // A label that is neither a GuiLabel nor a GuiScrollableLabel makes the cast throw.
            return (label as GuiLabel)?.Text ?? ((GuiScrollableLabel)label).Text;
        }

        private static object Var(string name)
        {
            return Game.State.Dynamic.VirtualMachine.GetVar(name);
        }

        [Fact]
        public void StartingShowsTheFirstRoomRunsTheStartThenTheRoomScriptAndFadesIn()
        {
            // A short wait keeps the screen fader visible for the first check.
            Play(wait: 0.2f);
            Assert.NotNull(Player.Find("ScreenFader"));
            Engine.Run(3);
            Assert.StartsWith("Today you represent NORVATIX", Text("DialogueLabel"));
            Assert.Contains("sign 1152,38 640x77 text \"Welcome to the business fair\"", Room);
            Assert.False(Game.IsInteractive);

            Finish();
            var room = Game.Room;
            Assert.Contains("host 192,230 154x384 doodad anim idle", Room);
            Assert.Contains("Visitors today: 0", Room);
            // Entity depths are expected to rise in the order the entities are listed in the room
            // data.
            var depths = room.Data.RoomEntities.Select(e => room.GetRoomEntity(e.Id).transform.position.z).ToList();
            Assert.Equal(depths.OrderBy(z => z), depths);
            var slices = room.GetComponentsInChildren<global::Sprite>();
            Assert.Equal(new[] { "Background_0_0", "Background_1_0" }, slices.Select(s => s.name));
            // The background slices sit behind every entity, at a greater z.
            Assert.All(slices, s => Assert.True(s.transform.position.z > depths.Last()));
            Engine.Run(1);
            Assert.Null(Player.Find("ScreenFader"));
            Assert.True(Game.IsInteractive);
        }

        [Fact]
        public void TapsRunOneEntityScriptAtATimeButtonsPressAndDragsPanOrMoveEntities()
        {
            Play();
            Finish();
            // Holding shows the button's On animation; releasing shows Off and starts its script.
            Press("bell", true);
            Assert.Contains("bell 422,486 77x51 button anim On", Room);
            Press("bell", false);
            Assert.Contains("bell 422,486 77x51 button anim Off", Room);
            Assert.True(Game.Script.IsRunning);
            // The host is tapped while the bell's script runs, and no answer is expected
            // afterwards.
            Player.Tap("host");
            Finish();
            Assert.Null(Var("answer"));
            Assert.Contains(":)", Room);

            Drag("brochures", 947, 575);
            Finish();
            // Once moved, the brochures show as no longer tappable.
            Assert.Contains("brochures 883,525 102x82 doodad anim idle (no tap)", Room);
            // A drag on empty space pans the camera instead of moving an entity.
            Player.Drag(800, 300, 200, 300);
            Assert.Equal(600 / 1.28f, Game.Camera.GetX(), 0);
        }

        [Fact]
        public void DialogueShowsTheNarratorAPersonAndMePageByPage()
        {
            Play(wait: 0);
            Until("DialogueLabel");
            var first = Text("DialogueLabel");
            Assert.NotNull(Player.Find("DialogueNarratorBox"));
            Assert.Null(Player.Find("TapIcon"));
            // The first tap makes the tap icon show; the second turns the page.
            Tap("SpeechClick", 0);
            Assert.NotNull(Player.Find("TapIcon"));
            Tap("SpeechClick", 0.5f);
            Assert.NotEqual(first, Text("DialogueLabel"));
            Finish();

            Tap("host", 2);
            Assert.Equal("Ana, the receptionist", Text("NameLabel"));
            Assert.NotNull(Player.Find("Avatars/GuiAnimatedSprite"));
            // The host's dialogue is played until the answer choices show.
            Finish("How do you answer?");
            Tap("Hi. Where is my stand?", 3);
            Assert.NotNull(Player.Find("DialoguePlayerBox"));
            Assert.Equal("Hello. I need my badge.", Text("DialogueLabel"));
        }

        [Fact]
        public void ChoicesRunOutOfTimeOnTheFirstOption()
        {
            Play(save: Met("hall"));
            Finish();
            Tap("partner", 0);
            Finish("Quick, he is in a hurry!");
            Assert.NotNull(Player.Find("Choices/Progress"));
            // Nine seconds with no pick let the timed choice run out, which picks the first option
            // and scores nothing for the challenge.
            Engine.Run(9);
            Assert.Equal(0d, Var("answer"));
            Assert.Equal(0f, Game.State.Dynamic.Scores.GetScoreChallenge("networking"));

            // Only four choices show; picking a bad one while a good one is hidden goes without fault.
            Finish();
            // Five choices are added but only four show, so the good one, added last, stays
            // hidden.
            Game.Script.Run(EasyProgram.FromEasy("AddChoice(0, \"a\", \"bad\"); AddChoice(0, \"b\"); AddChoice(0, \"c\"); AddChoice(0, \"d\"); AddChoice(1, \"e\", \"good\"); picked = ShowChoices(false, \"Pick\");", "five"));
            Until("Pick");
            Assert.Null(Player.Find("e"));
            // Picking the bad option must not log an exception, and picked is its index, 0.
            Assert.DoesNotContain("Exception", Printed(() => Tap("a", 2)));
            Assert.Equal(0d, Var("picked"));
        }

        [Fact]
        public void ItemsComeAndGoWithATooltipAndTheInventoryShowsThem()
        {
            Play(save: Met("hall", Entry("Item", "brochure")));
            Finish();
            Tap("partner", 0);
            Finish("Quick, he is in a hurry!");
            Tap("Give him a brochure and ask for a meeting.", 0);
            // Giving the brochure away shows a lost-item tooltip in red.
            Until("You lost an item <color=red>Brochure</color>");
            Assert.Equal(1d, Var("answer"));
            Finish();

            Tap("menuInventory", 1.5f);
            Tap("Business card (Item 1)", 1.5f);
            // The item detail shows the item's name followed by its description.
            Assert.Contains("Business card</color>\n\nMr. Lee, Hanseo Logistics. He is waiting", Text("InfoContainer/ItemContainer"));
            Tap("btnBackInventoryDetail", 1.5f);
            Assert.NotNull(Player.Find("Visitor badge (Item 0)"));
            Tap("ExitButton", 1.5f);
            // Leaving the inventory removes its top bar.
            Assert.Null(Player.Find("topInventory"));
        }

        [Fact]
        public void TheJournalHoldsTheTasksAndInfoInTheirColours()
        {
            Play();
            Finish();
            Drag("brochures", 947, 575);
            Until("Journal updated");
            Finish();
            Tap("menuJournal", 1.5f);
            // Tasks are listed in green and info entries in blue, each numbered.
            Assert.Contains("(1) - <color=#338700>Greet the receptionist at the entrance.</color>", Text("LogLabel"));
            Assert.Contains("(2) - <color=blue>The brochures are on the table.", Text("LogLabel"));
        }

        [Fact]
        public void ScriptsChangeTheRoomGoToTheNextAndTakeTypedTextInTheChosenLanguage()
        {
            // The save puts the game in the entrance, with the Portuguese text chosen.
            Play("PT", 3, Met("entrance"));
            Finish();
            Tap("bell", 0);
            Assert.Contains("host 192,230 154x384 doodad anim talk", Room);
            Finish();
            Assert.Contains("host 192,230 154x384 doodad anim idle", Room);
            Assert.Contains("text \"Bem-vindo! Visitantes hoje:", Room);

            Drag("brochures", 300, 600);
            // The dragged brochures are first expected between x 236 and 500, and once the script
            // ends they are at 538,602.
            Assert.InRange(RoomView.Find("brochures").Value.x, 236, 500);
            Finish();
            Assert.Contains("brochures 538,602 128x102", Room);

            // Panning right brings the door into view before tapping it.
            Player.Drag(1000, 300, 100, 300);
            Tap("door", 0);
            Assert.NotNull(Player.Find("ScreenFader"));
            Engine.Run(2);
            Finish();
            // Going through the door fades to the hall, whose script counts the visit.
            Assert.Equal("hall", Game.Room.Data.Id);
            Assert.Equal(1d, Var("hallVisits"));
            Tap("guestbook", 1.5f);
            Assert.StartsWith("Assine o livro de visitas", Text("Keyboard/GuiLabel"));
            // Typed text is passed to the script, which puts it into the guestbook's text.
            Player.Type("Alice");
            Finish();
            Assert.Contains("bookText 307,717 333x38 text \"Assinado por Alice\"", Room);
        }

        [Fact]
        public void TheHudFollowsTheProgressShowsHelpAndPausesResumesOrExitsWithASave()
        {
            Play();
            Finish();
            // The progress bar's lit part is a tenth of its full width at the start.
            Assert.Equal(0.1f, Player.ScreenRect(Player.Find("menuBarMiddleOn")).width / Player.ScreenRect(Player.Find("menuBarMiddleOff")).width, 2);
            Tap("iconInfo", 1.5f);
            // Tapping each of the five help pages in turn closes the help.
            for (var i = 1; i <= 5; i++)
            {
                Tap("helpimage" + i, 0.5f);
            }
            Assert.Null(Player.Find("InstructionBox"));

            Tap("btnPause", 2);
            Tap("btnResume", 2);
            Assert.Null(Player.Find("btnResume"));
            Assert.True(Game.IsInteractive);
            Tap("btnPause", 2);
            Tap("btnExitMainMenu", 7);
            Assert.Equal("SceneMenu", Scenes.Current);
            // Leaving through the pause menu saves, and progress 0.1 is read back for Fair.
            Assert.Equal(0.1f, SaveGame.GetProgress("Fair").Value, 3);
        }

        [Fact]
        public void AContinuedGameIsBackInTheSavedRoomWithItsItemsJournalVariablesAndScores()
        {
            Play();
            Finish();
            Tap("host", 1.5f);
            Finish("How do you answer?");
            Tap("Good morning! I am here for NORVATIX, we have a stand today.", 1.5f);
            Finish();
            Tap("btnPause", 2);
            Tap("btnExitMainMenu", 7);

            Tap("btnStartGame", 1.5f);
            // The scenario frame shows the saved progress as 25%.
            Assert.NotNull(Player.Find("25%"));
            Tap("ScenarioFrame0/Frame", 3);
            // A continued game skips the opening dialogue.
            Assert.Null(Player.Find("DialogueLabel"));
            Assert.Equal(new[] { "entrance", "800" }, new[] { Game.Room.Data.Id, Game.Camera.GetX().ToString() });
            var state = Game.State.Dynamic;
            // The save brings back the badge, three journal entries, the greeted flag and a full
            // score for the welcome challenge.
            Assert.Equal(new object[] { "badge", 3, true, 1f }, new object[] { state.Inventory.Items.Single().Id, state.Journal.Entries.Count(), Var("greeted"), state.Scores.GetScoreChallenge("welcome") });
        }

        [Fact]
        public void AudioPlaysSilentlyTheSoundOverlayCanSkipAClipAndTheScriptGoesOn()
        {
            Play(wait: 1, save: Met("hall"));
            // The scenario's song is playing as the room opens.
            Assert.Equal("fair", Game.Audio.CurrentSong);
            Tap("SoundIndication", 1);
            Assert.NotNull(Player.Find("Skip Audio"));
            // Agreeing to skip removes the sound indication and the script goes on to its next
            // journal entry.
            Tap("Yes", 2);
            Assert.Null(Player.Find("SoundIndication"));
            Finish();
            Assert.Contains("Meet a partner in the hall.", Game.State.Dynamic.Journal.Entries.Last());
        }
    }
}
