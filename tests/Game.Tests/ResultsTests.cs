/*
 * Tests Scores for setting scores and weighted averages, and the results scene reached by
 * finishing the shipped Fair scenario. Scores() builds a score table over a small scenario parsed
 * from XML. FinishFair saves chosen scores, runs the office pen's script and taps through speech
 * until the results scene is shown. The other tests then read its labels, radar graphs and pager
 * from the live scene objects. The class shares the "Engine" collection and inherits Played's
 * per-test prefs file and engine reset.
 */
using System.Linq;
using Host;
using Obrerix.Serialization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ResultsTests : Played
    {

        /// <summary>
        /// Weights are 1, 3 and 2, for a total of 6. Tag x covers a and b (weight 4), tag y covers
        /// only b (weight 3), and c has no tag.
        /// </summary>
        private static Scores Scores()
        {
            return new Scores(ScenarioSerializer.FromXml(@"<ScenarioModel Id=""t"">
  <Challenge Id=""a"" Weight=""1""><Tag>x</Tag></Challenge>
  <Challenge Id=""b"" Weight=""3""><Tag>x</Tag><Tag>y</Tag></Challenge>
  <Challenge Id=""c"" Weight=""2"" />
</ScenarioModel>"));
        }

        [Fact]
        public void SetScoreSetsAnUnsetScoreOverwritesOnlyWhenAskedAndIgnoresOtherIds()
        {
            var scores = Scores();
            scores.SetScore("a", 0.5f);
            // Without the overwrite flag this second score for "a" is ignored, so 0.5 stays.
            scores.SetScore("a", 0.9f);
            scores.SetScore("b", 0.2f);
            scores.SetScore("b", 0.7f, true);
            // "room" is not a challenge id, so it never appears in Entries.
            scores.SetScore("room", 1f);

            Assert.Equal(0.5f, scores.GetScoreChallenge("a"));
            Assert.Equal(0.7f, scores.GetScoreChallenge("b"));
            Assert.False(scores.HasScore("c"));
            Assert.Equal(new[] { "a", "b" }, scores.Entries.Keys.OrderBy(k => k));
        }

        [Fact]
        public void TotalAndTagScoresAreWeightedByTheChallengesWeights()
        {
            var scores = Scores();
            scores.SetScore("a", 1f);
            scores.SetScore("b", 0.5f);

            // The total is (1·1 + 0.5·3 + 0·2)/6 = 2.5/6, where unscored c adds nothing but its
            // weight still counts. Tag x gives (1·1 + 0.5·3)/4 and tag y gives 0.5·3/3 = 0.5.
            Assert.Equal(2.5f / 6f, scores.GetScoreTotal(), 5);
            Assert.Equal(2.5f / 4f, scores.GetScoreTag("x"), 5);
            Assert.Equal(0.5f, scores.GetScoreTag("y"), 5);
        }

        // Plays the shipped scenario from the menu with these scores saved, then runs its last
        // script (the pen: SetScore and EndGame), going on through its speech.
        private void FinishFair(params float[] values)
        {
            StartFair(3);
            var game = Find<GameManager>();
            var state = game.State.Dynamic;
            // Values map to these ids by position, so at most five values can be passed.
            var ids = new[] { "welcome", "organisation", "research", "networking", "negotiation" };
            for (var i = 0; i < values.Length; i++)
            {
                state.Scores.SetScore(ids[i], values[i], true);
            }
            state.Inventory.AddItem("contract");
            // The state is saved, and the saved progress for Fair is checked to exist before
            // finishing.
            state.Save();
            Assert.NotNull(SaveGame.GetProgress("Fair"));

            // The pen's script is taken from the office room data and run directly, not reached by
            // walking to the room.
            var pen = EngineLoader.LoadRoom(game.State.Static.ScenarioData, "office").RoomEntities.Single(e => e.Id == "pen");
            game.Script.Run(((ScriptableExtension)pen.Extension).Script);
            // At most ten taps with a second each, stopping once the results scene is current. The
            // extra two seconds after the loop let it build its pages.
            for (var i = 0; i < 10 && Scenes.Current != "SceneResults"; i++)
            {
                Player.Tap("SpeechClick");
                Engine.Run(1);
            }
            Engine.Run(2);
        }

        // The texts and centres of the results' objects, page after page.
        private static (string Text, Vector2 At)[] Page(string kind)
        {
            var scroller = Engine.RootObjects.SelectMany(o => o.GetComponentsInChildren<GuiContainer>()).First(c => c.name == "Scroller");
            // The kind matches either an object's name or its sprite's name. Text is null for
            // anything but labels, and centres are in screen coordinates.
            return scroller.GetComponentsInChildren<GuiObject>()
                .Where(o => o.name == kind || (o as GuiSprite)?.Sprite.SpriteName == kind)
                .Select(o => ((o as GuiLabel)?.Text, Player.Centre(Player.ScreenRect(o)))).ToArray();
        }

        [Fact]
        public void FinishingTheScenarioShowsTheWeightedTotalEachChallengeAndTagAndTheirRadars()
        {
            FinishFair(1f, 0.5f, 0.2f, 0f, 0.5f);

            Assert.Equal("SceneResults", Scenes.Current);
            Assert.Equal(new[] { "Results", "43%", "Challenges",
                "Greeting the hosts (100%)", "Preparing the stand (50%)", "Knowing the exhibitors (20%)",
                "Meeting a partner (0%)", "Closing the deal (50%)", "Categories",
                "communication (50%)", "etiquette (50%)", "organisation (32%)", "research (20%)", "negotiation (50%)" }, Page("GuiLabel").Select(l => l.Text));

            // Each value's spot lies on its corner's axis at 0.1 + 0.9 * value of the way out.
            var graphs = Page("GuiNarutoGraph").Select(g => g.At).ToArray();
            var corners = Page("roundColor").Select(c => c.At).ToArray();
            var spots = Page("spotResultTag").Select(s => s.At).ToArray();
            var values = new[] { 1f, 0.5f, 0.2f, 0f, 0.5f, 0.5f, 0.5f, 0.32f, 0.2f, 0.5f };
            for (var i = 0; i < values.Length; i++)
            {
                // Values 0–4 belong to the first radar (challenges) and 5–9 to the second
                // (categories). Corners for the second radar are taken from index 10 on, so i = 7
                // uses graph 1 and corner 12. A value of 0.5 must sit 0.55 of the way out; even 0
                // sits at 0.1.
                var centre = graphs[i / 5];
                var corner = corners[i < 5 ? i : i + 5];
                Assert.Equal(0.1f + 0.9f * values[i], (spots[i] - centre).magnitude / (corner - centre).magnitude, 2);
            }
        }

        private static string[] Pager()
        {
            var counter = Engine.RootObjects.SelectMany(o => o.GetComponentsInChildren<GuiCounter>()).Single();
            return counter.GetComponentsInChildren<GuiButton>().Select(b => b.Sprite.SpriteName).ToArray();
        }

        private static string PageShown()
        {
            // Single fails unless exactly one page title is found.
            return new[] { "Results", "Challenges", "Categories" }.Single(title => Player.Find(title) != null);
        }

        [Fact]
        public void DraggingMovesBetweenTheThreePagesAndThePagerFollows()
        {
            Scenes.Start(prefs, "SceneResults");
            Engine.Run(1);
            Assert.Equal("Results", PageShown());

            // Each right-to-left drag moves one page forward, so two drags go from Results to
            // Categories; the opposite drag goes back one page.
            Player.Drag(800, 300, 300, 300);
            Player.Drag(800, 300, 300, 300);
            Engine.Run(1);
            Assert.Equal("Categories", PageShown());
            Assert.Equal(new[] { "pageInactive", "pageInactive", "pageActive" }, Pager());

            Player.Drag(300, 300, 800, 300);
            Engine.Run(1);
            Assert.Equal("Challenges", PageShown());
            Assert.Equal(new[] { "pageInactive", "pageActive", "pageInactive" }, Pager());
        }

        [Fact]
        public void ExitReturnsToTheMenuWhereTheScenarioIsNewAgain()
        {
            // No values are given, so no scores are saved before finishing.
            FinishFair();

            Tap("btnExit", 6);
            Assert.Equal("SceneMenu", Scenes.Current);
            Assert.Null(Global.Instance.GameState);
            Tap("btnStartGame", 1.5f);
            Shows("New");
        }
    }
}
