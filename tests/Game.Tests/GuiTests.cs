/*
 * Tests GUI helpers with the engine reset before and after each test: rectangle fitting and grid
 * cells, a frame-by-frame interpolator, TextBox wrapping, pagination and reveal, a button driven
 * by simulated mouse steps, and a swipe controller driven by a drag. Each test either calls a
 * helper directly and compares exact numbers, or drives Engine.SetMouse and Engine.Step and reads
 * the resulting state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class GuiTests : IDisposable
    {
        private static readonly Rect Box = new Rect(10, 20, 200, 100);

        /// <summary>
        /// xUnit builds a new instance per test, so the constructor resets the engine and sets its
        /// resources before every test; Dispose resets again so the next test in the Engine
        /// collection starts clean.
        /// </summary>
        public GuiTests()
        {
            Engine.Reset();
            Engine.ResourcesPath = Scenes.FindResources();
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        [Theory]
        [InlineData(FitType.BestFit, 1f, 85, 20, 50, 100)]
        [InlineData(FitType.FitHeightRight, 1f, 160, 20, 50, 100)]
        [InlineData(FitType.FitWidthBottom, 1f, 10, -280, 200, 400)]
        [InlineData(FitType.BottomRight, 2f, 170, 40, 40, 80)]
        [InlineData(FitType.Fill, 1f, 10, 20, 200, 100)]
        public void FitPlacesTheContentAsTheFitTypeSays(FitType type, float scale, float x, float y, float width, float height)
        {
            // Fits 20x40 content into the 200x100 Box; e.g. BestFit is limited by height to 50x100
            // and centred at x = 10 + (200 - 50)/2 = 85, and FitWidthBottom widens to 200x400 with
            // its bottom on the box's, y = 120 - 400 = -280.
            Rect fitted = Box.Fit(new Vector2(20, 40), type, scale);

            Assert.Equal(new[] { x, y, width, height }, new[] { fitted.x, fitted.y, fitted.width, fitted.height });
        }

        [Fact]
        public void CellsCountRowByRowAndPaddingGoesLeftRightTopBottom()
        {
            // On a 4-column, 2-row grid cells are 50x50 and index 5 is row 1, column 1: x = 10 +
            // 50 = 60, y = 20 + 50 = 70; Cells takes three of five 40-wide columns from column 2
            // (90 to 210).
            Rect cell = BoundsHelper.Cell(Box, 4, 2, 5);
            Rect run = BoundsHelper.Cells(Box, 5, 1, 2, 3);
            // Padding fractions are of the box size: right 0.5 gives xMax 210 - 100 = 110, top 0.8
            // gives y 20 + 80 = 100.
            Rect yes = BoundsHelper.PaddingRelative(Box, 0, 0.5f, 0.8f, 0);

            Assert.Equal(new[] { 60f, 70f, 50f, 50f }, new[] { cell.x, cell.y, cell.width, cell.height });
            Assert.Equal(new[] { 90f, 210f }, new[] { run.x, run.xMax });
            Assert.Equal(new[] { 10f, 100f, 110f, 120f }, new[] { yes.x, yes.y, yes.xMax, yes.yMax });
        }

        [Fact]
        public void LerpYieldsEachFrameFromStartToEndOverTheTime()
        {
            var values = new List<float>();
            // Both ends are yielded, so 31 values are 30 steps over 0.5 s, and value 15 is
            // halfway, 3.
            IEnumerator lerp = Interpolator.Lerp(2, 4, 0.5f);
            while (lerp.MoveNext())
            {
                values.Add((float) lerp.Current);
            }

            Assert.Equal(31, values.Count);
            Assert.Equal(2f, values[0]);
            Assert.Equal(3f, values[15], 3);
            Assert.Equal(4f, values[30]);
            Assert.Equal(0.5f, Interpolator.Phase(0.75f, 2, 2));
            Assert.Equal(1f, Interpolator.Phase(0.9f, 7, 16, 8));
        }

        [Fact]
        public void TextBoxWrapsAtItsWidthAndPaginatesAtItsHeight()
        {
            // The box is exactly as wide as "aaa bbb" and two lines tall, so a line holds no more
            // than that width and a page two lines.
            var font = new SpriteFont("Fonts/ubuntu");
            TextBox text = TextBox.Create(font, false);
            text.FontSize = font.LineHeight;
            text.Width = 0;
            foreach (char character in "aaa bbb")
            {
                text.Width += font.GetAdvance(character);
            }
            text.Height = font.LineHeight * 2;

            // The colour tag takes no width: "ccc" does not fit after "aaa bbb" and wraps, the
            // newline forces a break, and the long run of e's is split across pages two and three.
            List<string> pages = text.WrapAndPaginate("aaa <color=#ff0000>bbb ccc\nddd</color> eeeeeeeeee", out float lineHeight);

            Assert.Equal(font.LineHeight, lineHeight);
            Assert.Equal(new[] { "aaa <color=#ff0000>bbb\nccc", "ddd</color>\neeeeee", "eeee" }, pages);

            // A colour left open on a page goes on in the next one.
            text.ResetColor();
            text.Text = pages[0];
            text.Text = pages[1];

            Assert.Equal("ddd", text.Lines[0].Text);
            Assert.Equal(Color.red, text.Lines[0].Runs[0].Color);
            Assert.Equal(Color.white, text.Lines[1].Runs[0].Color);

            // A see-through box makes its tagged and untagged text equally see-through.
            text.Color = new Color(1, 1, 1, 0.5f);
            Assert.Equal(new[] { 0.5f, 0.5f }, new[] { text.Lines[0].Runs[0].Color.a, text.Lines[1].Runs[0].Color.a });
        }

        [Fact]
        public void TextBoxRevealsItsTextCharacterByCharacter()
        {
            TextBox text = TextBox.Create(new SpriteFont("Fonts/ubuntu"), false);
            // After Hide, each Advance reveals one more letter while the line break stays in
            // place; only the call that shows the last letter returns true.
            text.Text = "ab\nc";
            text.Hide();

            Assert.False(text.Advance());
            Assert.Equal("a\n", text.VisibleText);
            Assert.False(text.Advance());
            Assert.True(text.Advance());
            Assert.Equal("ab\nc", text.VisibleText);
        }

        [Fact]
        public void ATapReachesTheButtonUnderItOnceTheFaderUncoversTheScreen()
        {
            Global global = Global.Instance;
            GuiButton button = global.Gui.Window.CreateButton(true, global.GuiSpriteSheet, "btnStartGame", "btnStartGameHit");
            button.Bounds = new Rect(100, 100, 200, 100);
            int taps = 0;
            button.TouchTap += () => taps++;

            // The centre of the button, in screen pixels with y up: the GUI is 1024 units tall.
            float scale = Screen.height / 1024f;
            float x = 200 * scale, y = Screen.height - 150 * scale;

            Tap(x, y);
            Assert.Equal(0, taps);

            // Once the fader is cleared, pressing shows the hit sprite, and releasing over the
            // button fires TouchTap once and restores the normal sprite.
            global.FadeInInstant();
            Engine.SetMouse(x, y, true);
            Engine.Step();
            Assert.Equal("btnStartGameHit", button.Sprite.SpriteName);
            Engine.SetMouse(x, y, false);
            Engine.Step();

            Assert.Equal(1, taps);
            Assert.Equal("btnStartGame", button.Sprite.SpriteName);
        }

        [Fact]
        public void AVerticalSwipeControllerFollowsUpAndDownDrags()
        {
            // Built with five items and swiping off; a 300-pixel drag from y 600 to y 300 must
            // leave its target at item 3.
            var swipe = new SwipeController(InputManager.Instance, false) { itemCount = 5, useSwipe = false };

            Player.Drag(500, 600, 500, 300);

            Assert.Equal(3f, swipe.targetValue);
        }

        /// <summary>
        /// Press and release get separate steps so the GUI sees a down event and then an up event
        /// at the same point.
        /// </summary>
        private static void Tap(float x, float y)
        {
            Engine.SetMouse(x, y, true);
            Engine.Step();
            Engine.SetMouse(x, y, false);
            Engine.Step();
        }
    }
}
