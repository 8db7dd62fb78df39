/*
 * Plays the Geo quiz through the engine and Player helpers. Open starts the scene and turns its
 * help pages, a first tap starts the quiz, Turn drags the globe so a chosen place sits under the
 * middle of the screen, and a tap there answers. Score and error are read back from the
 * SceneMinigameGeo found in the scene and compared with values worked out through
 * GeoCoordinate.Distance. Later tests cover Continue through all questions, Exit with its
 * confirmation, Pause and Info overlays, and the score handed back to a running scenario.
 */
using System;
using Host;
using MinigameGeo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The Geo quiz played through the start: the globe fills the screen's middle, facing
    // latitude 0, longitude 0; its questions are Lisbon, Petra and Sydney.
    [Collection("Engine")]
    public class GeoQuizTests : Played
    {
        /// <summary>
        /// Screen point used for the answer taps and as the start of every drag in Turn.
        /// </summary>
        private const float X = 512, Y = 384;
        private static readonly GeoCoordinate Petra = new GeoCoordinate(30.33f, 35.44f);

        private static SceneMinigameGeo Game
        {
            get { return Find<SceneMinigameGeo>(); }
        }

        // The minigame with its help pages turned over, showing its title.
        private void Open()
        {
            Scenes.Start(prefs, "MinigameGeo");
            Engine.Run(1);
            TurnHelpPages(3);
        }

        // Drags the globe in one stroke so that the given place comes to the middle of the screen.
        private static void Turn(float latitude, float longitude)
        {
            // Pixels per degree of drag, the inverse of the camera's DegreesPerPixel; e.g. at 0.25
            // degrees per pixel, a 38.69 degree turn becomes a drag of about 155 pixels.
            float pixels = 1f / Game.CameraController.DegreesPerPixel;
            // Press, move and release each get their own Step so the controller sees one stroke;
            // both offsets are subtracted from the middle point, so the drag length grows with
            // latitude and longitude.
            Engine.SetMouse(X, Y, true);
            Engine.Step();
            Engine.SetMouse(X - longitude * pixels, Y - latitude * pixels, true);
            Engine.Step();
            Engine.SetMouse(X - longitude * pixels, Y - latitude * pixels, false);
            Engine.Step();
        }

        [Fact]
        public void TheTitleStartsOnATapOnTheGlobeWithTheFirstQuestionWhoseImageEnlarges()
        {
            Open();
            Assert.NotNull(Player.Find("Press anywhere to start the game"));

            // Anywhere: here a corner that misses the globe too.
            Player.Tap(20, 740);
            Assert.NotNull(Player.Find("This tower guarded the mouth of the river Tagus. Where does it stand?"));
            Rect small = Player.ScreenRect(Player.Find("belem"));
            Tap("belem");
            Assert.True(Player.ScreenRect(Player.Find("belem")).width > 3 * small.width);
            Tap("belem");
            Assert.Equal(small, Player.ScreenRect(Player.Find("belem")));
        }

        [Fact]
        public void ATapInsideTheToleranceScoresAPointAndAMissScoresByTheDistance()
        {
            Open();
            Player.Tap(X, Y);
            // Brings a point near the Lisbon answer under the middle and taps it; the test expects
            // this to fall inside the first question's tolerance.
            Turn(38.69f, -9.22f);
            Player.Tap(X, Y);
            var markers = Game.Markers;
            Assert.NotNull(Player.Find("You have the correct location!"));
            // One correct answer out of three questions is worth a third of the total score.
            Assert.Equal(1f / 3, Game.score, 5);
            Assert.True(markers.CorrectMarker.activeSelf);
            Assert.False(markers.WrongMarker.activeSelf);

            // Petra, answered at Lisbon.
            Tap("btn_Continue");
            // The globe is not turned again, so Petra is answered at the Lisbon point and the miss
            // is the great-circle distance between them.
            Player.Tap(X, Y);
            int missed = Game.errorDistance;
            Assert.InRange(missed, 4100, 4200);
            Assert.NotNull(Player.Find("You missed the location by " + missed + "kms!"));
            // A miss scores (1 - km/10000)/3; e.g. a 4150 km miss adds 0.585/3, about 0.195, to
            // the third already won.
            Assert.Equal(1f / 3 + (1f - missed / 10000f) / 3, Game.score, 5);
            // The correct marker sits at Petra on a unit-radius globe, and the line between the
            // two markers measures the same kilometres as the error.
            Assert.Equal(Petra.GetSurfacePosition(1f), markers.CorrectMarker.transform.localPosition);
            Assert.True(markers.WrongMarker.activeSelf);
            Assert.Equal(missed, markers.LineDistance, 0);
        }

        [Fact]
        public void ContinueGoesThroughTheQuestionsToTheScoreAndTheTotalError()
        {
            Open();
            Player.Tap(X, Y);
            // The globe is never turned in this test, so each answer lands on the place this
            // default coordinate names.
            var middle = new GeoCoordinate();
            float score = 0;
            int error = 0;
            foreach (var place in new[] { new GeoCoordinate(38.69f, -9.22f), Petra, new GeoCoordinate(-33.86f, 151.21f) })
            {
                // Rounded like the game's integer errorDistance; the score term is clamped at 0,
                // so a miss beyond 10000 km adds nothing.
                int missed = Mathf.RoundToInt(GeoCoordinate.Distance(place, middle));
                score += Math.Max(0, 1 - missed / 10000f) / 3;
                error += missed;
                Player.Tap(X, Y);
                Tap("btn_Continue");
            }

            // The final screen shows the score truncated to a whole percent and the summed error
            // in kilometres.
            Assert.NotNull(Player.Find("Score: " + (int) (100 * score) + "%\nError: " + error + "kms!"));
            // After the last question Continue is gone, and Exit leaves with no confirmation box.
            Assert.Null(Player.Find("btn_Continue"));
            Tap("btn_Exit");
            Assert.Null(Player.Find("MessageBox"));
            Engine.Run(2);
            Assert.Equal("SceneMenu", Scenes.Current);
        }

        [Fact]
        public void ExitAsksFirstAndGoesToTheMenuPauseAndInfoOpenTheirOverlays()
        {
            Open();
            Player.Tap(X, Y);
            Tap("iconInfo");
            TurnHelpPages(3);
            Tap("btnPause");
            // Each overlay tap is followed by Run(2) so its animation finishes before the next
            // tap.
            Engine.Run(2);
            Tap("btnResume");
            Engine.Run(2);
            Assert.Null(Player.Find("Pause"));

            Tap("btn_Exit");
            // NO closes the confirmation and keeps the quiz running; only YES leaves.
            Tap("NO");
            Assert.Null(Player.Find("MessageBox"));
            Tap("btn_Exit");
            Tap("YES");
            Engine.Run(2);
            Assert.Equal("SceneMenu", Scenes.Current);
        }

        [Fact]
        public void GivingUpInAScenarioHandsItThePointsSoFarAndReturnsToIt()
        {
            // Opened the way a scenario opens it, so exiting returns to SceneGameplay rather than
            // the menu.
            StartFair(2);
            Minigames.StartMinigame("Geo");
            Engine.Run(2);
            TurnHelpPages(3);
            // The first tap starts the quiz and the second answers at the middle; the score so far
            // must reach the scenario's cultureScore variable unchanged.
            Player.Tap(X, Y);
            Player.Tap(X, Y);
            double score = Game.score;

            Tap("btn_Exit");
            Tap("YES");
            Engine.Run(2);
            Assert.Equal("SceneGameplay", Scenes.Current);
            Assert.InRange(score, 0.1, 0.2);
            Assert.Equal(score, Global.Instance.GameState.Dynamic.VirtualMachine.GetVar("cultureScore"));
        }
    }
}
