/*
 * Plays the Boxes minigame through the engine harness and checks its map, dragging, scoring,
 * walking people, ending and HUD. Each test calls Start, which leaves the scene's Main component
 * in game. Box is read afresh on each use because a delivered box is replaced by a new play
 * object. Put moves the box straight to a place and runs one frame, so deliveries and hits take
 * one call instead of several trailing drags. OnScreen turns world points into the top-origin
 * pixels that drags use.
 */
using System.Linq;
using Host;
using MinigameBoxes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The Boxes minigame played through the start: the box is dragged with the pointer (it trails
    // it, so a delivery takes a few drags) or, to go faster, put on the stand or on a person.
    [Collection("Engine")]
    public class BoxesTests : Played
    {
        /// <summary>
        /// Set by Start; every test must call Start before using Box or game.
        /// </summary>
        private Main game;

        /// <summary>
        /// A property and not a cached field, because after a delivery playerObject is a new object
        /// and an old transform would point at the delivered box.
        /// </summary>
        private Transform Box
        {
            get { return game.playerObject.transform; }
        }

        // From the menu, or (scenario) from the Fair scenario started, as its script would.
        private void Start(bool scenario = false)
        {
            if (scenario)
            {
                // Starting through the scenario first makes the minigame's end go back to gameplay
                // and hand over its score, as the last delivery test checks.
                StartFair(3);
                Minigames.StartMinigame("Boxes");
            }
            else
            {
                Scenes.Start(prefs, BoxesScene.Name);
            }
            // Three seconds let the scene build before Main is looked up.
            Engine.Run(3);
            game = Find<Main>();
        }

        // A world point as a screen pixel, y from the top.
        private static Vector2 OnScreen(Vector3 world)
        {
            var camera = Camera.main;
            // The camera is orthographic, so the half height of the view is orthographicSize and
            // the half width is that times aspect. A point at the camera's x and y gives the
            // screen centre, and one orthographicSize above the camera gives y 0, the top edge.
            var view = world - camera.transform.position;
            return new Vector2((view.x / (camera.orthographicSize * camera.aspect) + 1) * Screen.width / 2, (1 - view.y / camera.orthographicSize) * Screen.height / 2);
        }

        private void Put(Vector3 place)
        {
            Box.position = place;
            // The game only sees the new position on the next frame, so without the step a stand
            // or person would not react yet.
            Engine.Step();
        }

        private static void Near(Vector3 expected, Vector3 actual)
        {
            // Positions are compared within a tenth of a world unit, so small walking overshoots
            // still pass.
            Assert.InRange((expected - actual).magnitude, 0f, 0.1f);
        }

        [Fact]
        public void StartingTheNarratorExplainsTheMapIsLaidAndTheCounterShowsNoBoxMoved()
        {
            Start();
            Assert.Contains("carrying the boxes from", ((GuiLabel)Player.Find("DialogueLabel")).Text);
            var map = Resources.Load<TextAsset>(BoxesScene.Folder + "map").text.Split('\n');
            var tiles = Engine.RootObjects.Where(o => o.name.StartsWith("Tile")).ToList();
            // One tile is expected for each character of the map text, so the count equals the
            // summed line lengths.
            Assert.Equal(map.Sum(l => l.Length), tiles.Count);
            // The tile named Tile9_4 is expected at x 9 and y -4, so rows go down the screen as y
            // falls.
            Assert.Equal(new Vector3(9, -4, 0), tiles.Single(t => t.name == "Tile9_4").transform.position);
            Assert.All(tiles, t => Assert.NotNull(t.GetComponent<SpriteRenderer>().sprite));
            Shows("Boxes moved: 0/7");
            Shows("Score: 0");
        }

        [Fact]
        public void PressingOnTheBoxAndDraggingPullsItTowardThePointerAndReleasingLetsGo()
        {
            Start();
            var beside = OnScreen(BoxesScene.Entrance + new Vector3(2, 0, 0));
            // A drag that starts two units beside the box must not catch it.
            Player.Drag(beside.x, beside.y, 500, 300);
            Assert.Equal(BoxesScene.Entrance, Box.position);

            var from = OnScreen(BoxesScene.Entrance);
            // SetMouse counts y from the bottom, while OnScreen counts from the top, hence the
            // flip.
            Engine.SetMouse(from.x, Screen.height - from.y, true);
            Engine.Step();
            Engine.SetMouse(from.x + 200, Screen.height - from.y, true);
            Engine.Run(1);
            // After one second held 200 pixels to the right, the trailing box is expected to be
            // within ten pixels of the pointer.
            Assert.InRange(OnScreen(Box.position).x, from.x + 190, from.x + 201);
            Assert.Equal(BoxesScene.Entrance.y, Box.position.y, 2);

            // Letting go while jumping the pointer to 400 pixels must leave the box where it was.
            Engine.SetMouse(from.x + 400, Screen.height - from.y, false);
            Engine.Run(1);
            Assert.InRange(OnScreen(Box.position).x, from.x + 190, from.x + 201);
        }

        [Fact]
        public void DraggingTheBoxIntoTheStandScoresCountsPutsANewBoxAndAPersonAppears()
        {
            Start();
            var first = game.playerObject;
            // The box trails the pointer, so one drag may stop short; up to five drags are made,
            // stopping once a new play object shows the delivery happened.
            for (var i = 0; i < 5 && game.playerObject == first; i++)
            {
                Vector2 from = OnScreen(Box.position), to = OnScreen(BoxesScene.Stand);
                Player.Drag(from.x, from.y, to.x, to.y);
            }
            Shows("Boxes moved: 1/7");
            Shows("Score: 100");
            Assert.Equal(new Vector3(-1.47f, -0.36f, -1), game.People.Single().transform.position);

            // After waiting, the next box put straight on the stand counts at once, and its
            // replacement starts at the entrance.
            Engine.Run(1.5f);
            Put(BoxesScene.Stand);
            Assert.Equal("PlayObject", game.playerObject.name);
            Assert.Equal(BoxesScene.Entrance, Box.position);
            var fx = Find<ScoreFX>();
            var text = fx.GetComponent<TextMesh>();
            Engine.Run(0.5f);
            Assert.Equal("100", text.text);
            // The score effect is green and, half a second in, about half faded while rising above
            // the stand.
            Assert.Equal(new Color(0, 1, 0, text.color.a), text.color);
            Assert.InRange(text.color.a, 0.4f, 0.6f);
            Assert.True(fx.transform.position.y > BoxesScene.Stand.y + 0.2f);
            Engine.Run(0.7f);
            // A destroyed Unity object compares equal to null through Unity's overloaded ==, which
            // Assert.Null would not see.
            Assert.True(fx == null);
        }

        [Fact]
        public void PeopleWalkFromTheFourthBoxAndAHitCostsFiftyOncePerCoolDownNeverBelowZero()
        {
            Start();
            for (var i = 0; i < 4; i++)
            {
                Put(BoxesScene.Stand);
            }
            // Four deliveries leave three people in the game.
            Assert.Equal(3, game.People.Count);
            var walker = game.People[0].transform;
            Engine.Run(1.5f);
            // Halfway through its first three-second leg the walker is expected halfway in y
            // between its start at -0.36 and the first waypoint.
            Assert.Equal((-0.36f + game.Waypoints[0].transform.position.y) / 2, walker.position.y, 1);
            Engine.Run(1.5f);
            Near(game.Waypoints[0].transform.position, walker.position);
            Engine.Run(3);
            Near(game.Waypoints[1].transform.position, walker.position);

            var person = game.People[1].transform.position;
            Put(person);
            var fx = Find<ScoreFX>();
            Assert.Equal("-50", fx.text);
            Assert.Equal(Color.red, fx.GetComponent<TextMesh>().color);
            Put(BoxesScene.Entrance);
            Put(person);
            // Four deliveries give 400; the first hit takes 50, giving 350, and the second,
            // straight after, falls in the cool-down and costs nothing.
            Shows("Score: 350");
            // Eight hits half a second apart bring 350 down to 0 and no lower.
            for (var hit = 0; hit < 8; hit++)
            {
                Engine.Run(0.5f);
                Put(BoxesScene.Entrance);
                Put(person);
            }
            Shows("Score: 0");

            // Three more deliveries make seven of seven, and a game started from the menu goes
            // back to the menu.
            for (var i = 0; i < 3; i++)
            {
                Put(BoxesScene.Stand);
            }
            Engine.Run(3);
            Assert.Equal("SceneMenu", Scenes.Current);
        }

        [Fact]
        public void DeliveringEveryBoxHandsBoxesScoreToTheScenarioAndReturnsToIt()
        {
            Start(true);
            // One delivery (100), one hit (-50) and six deliveries (600) give 650 of a possible
            // 700, handed over as the fraction 650 / 700.
            Put(BoxesScene.Stand);
            Put(game.People[0].transform.position);
            for (var i = 0; i < 6; i++)
            {
                Put(BoxesScene.Stand);
            }
            Engine.Run(3);
            Assert.Equal("SceneGameplay", Scenes.Current);
            Assert.Equal(650 / 700.0, (double)Global.Instance.GameState.Dynamic.VirtualMachine.GetVar("boxesScore"), 5);
        }

        [Fact]
        public void InfoShowsTheHelpPauseResumesAndTheExitButtonLeavesAtOnce()
        {
            Start();
            // Tapping the speech until none is left clears the narrator before the HUD buttons are
            // used.
            while (Player.Tap("SpeechClick"))
            {
            }
            Tap("iconInfo");
            TurnHelpPages(2);
            Tap("btnPause", 2);
            Tap("btnResume", 2);
            Assert.Null(Player.Find("btnResume"));

            Tap("btn_Exit", 2);
            Assert.Equal("SceneMenu", Scenes.Current);
        }
    }
}
