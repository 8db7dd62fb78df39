/*
 * Plays the Labyrinth minigame, opened alone or through the Fair scenario, by reading the
 * narrator's dialogue label, the timer label and the player's transform. Start loads the scene and
 * keeps the MinigameLabyrinth found in it; Listen taps through speech, Thumb drags from the pad's
 * arrow, and Reach puts the player on a point and waits for its trigger. DeliverAll relies on six
 * delivery points in TriggerList and on stair spots from LabyrinthScene, and the scenario tests
 * read the score the minigame hands back through Minigames.
 */
using System;
using Host;
using UnityEngine;
using Xunit;
using Labyrinth = MinigameLabyrinth.MinigameLabyrinth;

namespace Game.Tests
{
    // The Labyrinth minigame played through the start: the thumb pad, the delivery points, the stairs
    // and the exit; the delivery points are reached by putting the player on them.
    [Collection("Engine")]
    public class LabyrinthTests : Played
    {
        /// <summary>
        /// Narrator line expected when a delivery point is reached out of turn.
        /// </summary>
        private const string WrongPlace = "Não é aqui que tem que entregar isso não.";

        private Labyrinth game;

        private Transform Body
        {
            get { return game.Player.transform; }
        }

        private static string Said
        {
            get
            {
                var label = Player.Find("DialogueLabel") as GuiLabel;
                // Null when no dialogue is shown; line breaks become spaces so whole sentences
                // compare with message strings.
                return label == null ? null : label.Text.Replace("\n", " ");
            }
        }

        private static string Timer
        {
            get { return ((GuiLabel)Player.Find("MainGameInterface/GuiLabel")).Text; }
        }

        // From the menu, or (scenario) from the Fair scenario started, as its script would.
        private void Start(bool scenario = false)
        {
            if (scenario)
            {
                // Opened the way the scenario script opens it, so finishing returns to
                // SceneGameplay and sets labyrinthScore.
                StartFair(3);
                Assert.Equal("SceneGameplay", Scenes.Current);
                Minigames.StartMinigame("Labyrinth");
                Engine.Run(3);
            }
            else
            {
                Scenes.Start(prefs, "MinigameLabyrinth");
                Engine.Run(1);
            }
            game = Find<Labyrinth>();
        }

        // Taps through what the narrator says.
        private static void Listen()
        {
            // Taps at most ten times, then requires the dialogue to be gone.
            for (var i = 0; i < 10 && Player.Find("SpeechClick") != null; i++)
            {
                Player.Tap("SpeechClick");
            }
            Assert.Null(Said);
        }

        private static void Thumb(float dx, float dy)
        {
            var thumb = Player.Centre(Player.ScreenRect(Player.Find("Arrow")));
            // Drag from the arrow's centre; in these tests dy -100 walks forward, +100 walks back,
            // and dx turns.
            Player.Drag(thumb.x, thumb.y, thumb.x + dx, thumb.y + dy);
        }

        private void Reach(Vector3 place)
        {
            // Sets the position directly instead of walking; 1.5 seconds gives the trigger time to
            // fire and the narrator time to speak.
            Body.position = place;
            Engine.Run(1.5f);
        }

        // Out of order first, then every point in order, taking the stairs up halfway.
        private void DeliverAll()
        {
            var points = game.TriggerList;
            Assert.Equal(6, points.Count);
            // Point 1 reached before point 0 draws the wrong-place line.
            Reach(points[1].transform.position);
            Assert.Equal(WrongPlace, Said);
            Listen();
            for (var i = 0; i < points.Count; i++)
            {
                if (i == 3)
                {
                    // Spot(false, 4) must carry the player to Spot(true, 0) before point 3 is
                    // reached.
                    Reach(LabyrinthScene.Spot(false, 4));
                    Assert.Equal(LabyrinthScene.Spot(true, 0), Body.position);
                }
                Reach(points[i].transform.position);
                Assert.Equal(points[i].Message, Said);
                Listen();
            }
            // Gives the minigame time to finish and hand control back.
            Engine.Run(3);
        }

        [Fact]
        public void StartingShowsTheTimerPadAndExitAndTheNarratorHoldsThePlayerUntilTheInstructionEnds()
        {
            Start();
            Assert.Equal("00:00:00", Timer);
            Assert.NotNull(Player.Find("pad"));
            Assert.NotNull(Player.Find("btn_Exit"));
            Assert.StartsWith("Deliver the parcels", Said);

            // While the instruction is still spoken, a forward drag leaves the player at (0, 1, 0)
            // and the clock at zero.
            Thumb(0, -100);
            Engine.Run(1);
            Assert.Equal(new Vector3(0, 1, 0), Body.position);
            Assert.Equal("00:00:00", Timer);

            Listen();
            Thumb(0, -100);
            // Once the speech ends the same drag walks more than 20 units along z and starts the
            // clock.
            Assert.True(Body.position.z > 20);
            Assert.NotEqual("00:00:00", Timer);
        }

        [Fact]
        public void TheThumbPadWalksForwardAndBackTurnsLeftAndRightAndReleasingStops()
        {
            Start();
            Listen();
            Thumb(0, -100);
            var ahead = Body.position;
            // Walking forward keeps x near 0, so the player starts facing along +z.
            Assert.True(ahead.z > 20 && Math.Abs(ahead.x) < 0.01f);

            Thumb(100, 0);
            var turned = Body.localEulerAngles.y;
            Assert.InRange(turned, 10, 90);
            // Turning right changes yaw by 10 to 90 degrees without moving the body.
            Assert.Equal(ahead, Body.position);

            Thumb(0, 100);
            Engine.Run(1);
            // Walking back after the turn ends behind and to the left, along the turned heading.
            Assert.True(Body.position.z < ahead.z && Body.position.x < -1);

            Thumb(-100, 0);
            Assert.True(Body.localEulerAngles.y < turned);
        }

        [Fact]
        public void DeliveringInOrderSaysEachMessageAndEndsBackInTheScenarioWithScoreOne()
        {
            Start(true);
            Listen();
            DeliverAll();
            Assert.Equal("SceneGameplay", Scenes.Current);
            Assert.Equal(1.0, Minigames.GetValue("labyrinthScore"));
        }

        [Fact]
        public void DeliveringAfterTheTimeLimitScoresZero()
        {
            Start(true);
            // With a 2-second limit, idling 3 seconds puts the clock past it before any delivery,
            // so the completed run scores 0.
            game.timerLimit = 2;
            Listen();
            Engine.Run(3);
            Assert.StartsWith("00:03", Timer);
            DeliverAll();
            Assert.Equal(0.0, Minigames.GetValue("labyrinthScore"));
        }

        [Fact]
        public void PauseStopsTheClockAndExitAsksToQuitAndYesLeavesForTheMenu()
        {
            Start();
            // Resuming while the narrator speaks leaves the clock stopped until the speech ends.
            Tap("btnPause", 2);
            Tap("btnResume", 2);
            Assert.Equal("00:00:00", Timer);
            Listen();
            Player.Tap("btnPause");
            Engine.Run(2);
            // Paused, one more second leaves the timer text unchanged.
            var paused = Timer;
            Engine.Run(1);
            Assert.Equal(paused, Timer);
            Tap("btnResume", 2);

            // Once resumed, the clock runs, and the narrator stops it again.
            Reach(game.TriggerList[0].transform.position);
            var speaking = Timer;
            Assert.NotEqual(paused, speaking);
            Engine.Run(1);
            Assert.Equal(speaking, Timer);
            Listen();

            // NO closes the question and keeps the minigame; YES after a second Exit leaves for
            // the menu, since no scenario runs.
            Player.Tap("btn_Exit");
            Assert.NotNull(Player.Find("Give up the deliveries?"));
            Player.Tap("NO");
            Assert.Null(Player.Find("Give up the deliveries?"));
            Assert.Equal("MinigameLabyrinth", Scenes.Current);

            Player.Tap("btn_Exit");
            Player.Tap("YES");
            Engine.Run(3);
            Assert.Equal("SceneMenu", Scenes.Current);
        }
    }
}
