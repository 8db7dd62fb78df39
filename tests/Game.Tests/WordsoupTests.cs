using System;
using System.Linq;
using Host;
using MinigameWordsoup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The word soup played through the start on its shipped 8x8 board: MARKET on the top row,
    // PROFIT down the last column, SALES down a diagonal and CLIENT backwards on the last row.
    [Collection("Engine")]
    public class WordsoupTests : Played
    {
        // Which tips of the list are marked found, as "+" or "-".
        private static string Marked()
        {
            // Found tips turn green.
            return string.Concat(Find<GuiWordList>().GetComponentsInChildren<GuiLabel>().Select(l => l.Color.Equals(Color.green) ? "+" : "-"));
        }

        // The lines on screen: the one drawn under the finger and those kept over found words.
        private static int Lines()
        {
            // Counts GuiLine entries in the dump, one per line on screen.
            return Player.Dump().Split('\n').Count(l => l.TrimStart().StartsWith("GuiLine "));
        }

        // From the menu (as its minigame carousel does) or a started scenario, to the board with
        // the help pages turned over.
        private void Open(bool scenario = false)
        {
            if (scenario)
            {
                StartFair(2);
            }
            else
            {
                Scenes.Start(prefs, "SceneMenu");
            }
            Minigames.StartMinigame("Wordsoup");
            Engine.Run(2);
            TurnHelpPages(4);
        }

        // Presses on one tile, drags and releases on the other.
        private static void Select(int col1, int row1, int col2, int row2)
        {
            var board = Find<WordsoupBoard>();
            var from = Player.Centre(Player.ScreenRect(board.GetTile(col1, row1)));
            var to = Player.Centre(Player.ScreenRect(board.GetTile(col2, row2)));
            Player.Drag(from.x, from.y, to.x, to.y);
        }

        [Fact]
        public void StartingShowsTheHelpPagesThenTheBoardWithRandomLettersInFreeCellsAndTheTips()
        {
            Open();

            Assert.Equal("MinigameWordsoup", Scenes.Current);
            var quiz = Find<MinigameWordsoup.MinigameWordsoup>().quizData;
            var board = Find<WordsoupBoard>();
            for (var i = 0; i < quiz.tiles.Length; i++)
            {
                string letter = board.GetTile(i % quiz.cols, i / quiz.cols).MiddleText;
                // An empty cell gets a random capital letter. Any other cell must show its own
                // letter.
                Assert.Matches(quiz.tiles[i] == "" ? "^[A-Z]$" : "^" + quiz.tiles[i] + "$", letter);
            }
            Assert.All(quiz.questions, q => Assert.NotNull(Player.Find(q.Tip)));
            Assert.Equal("----", Marked());
        }

        [Fact]
        public void TheQuizTextKeepsItsQuestionsPastAnEndingBlankLine()
        {
            // The trailing blank lines must not cost the questions before them.
            var quiz = new WordsoupQuizData { data = "2,1\nAB\n\nAB,the first two\nBA,backwards\n\n" };

            quiz.Rebuild();

            Assert.Equal(new[] { "AB", "BA" }, quiz.questions.Select(question => question.Word));
        }

        [Fact]
        public void ALineOverAWordFindsItOnceAndOtherSelectionsAreDropped()
        {
            Open();

            // Part of MARKET, then a bent drag: neither marks a word. The last drawn line stays on
            // screen.
            Select(0, 0, 3, 0);
            Select(0, 0, 2, 1);
            Assert.Equal("----", Marked());
            Assert.Equal(1, Lines());

            // The whole word adds a kept line beside the drawn one.
            Select(0, 0, 5, 0);
            Assert.Equal("+---", Marked());
            Assert.Equal(2, Lines());

            // Redrawing a found word backwards keeps no second line for it.
            Select(5, 0, 0, 0);
            Assert.Equal(2, Lines());
        }

        [Fact]
        public void WhenAllWordsAreFoundInAnyDirectionExitLeavesAtOnceForTheMenu()
        {
            Open();

            Select(0, 0, 5, 0);
            // PROFIT taken from the bottom up: words count in either direction.
            Select(7, 6, 7, 1);
            Select(0, 2, 4, 6);
            Select(6, 7, 1, 7);
            Assert.Equal("++++", Marked());
            // Four kept lines plus the one last drawn.
            Assert.Equal(5, Lines());

            Tap("btn_Exit");
            Engine.Run(2);
            Assert.Equal("SceneMenu", Scenes.Current);
        }

        [Fact]
        public void GivingUpHandsTheShareFoundToTheScenarioAndReturnsToIt()
        {
            Open(true);
            Select(0, 0, 5, 0);

            Tap("btn_Exit");
            // NO keeps the game going.
            Tap("NO");
            Assert.Equal("MinigameWordsoup", Scenes.Current);
            Tap("btn_Exit");
            Tap("YES");
            Engine.Run(2);

            Assert.Equal("SceneGameplay", Scenes.Current);
            // One of four words found gives 0.25.
            Assert.Equal(0.25, Convert.ToDouble(Global.Instance.GameState.Dynamic.VirtualMachine.GetVar("companyScore")));
        }

        [Fact]
        public void InfoShowsTheHelpPagesAgainAndPauseOpensAndResumes()
        {
            Open();

            Tap("iconInfo");
            // While the help pages show, the pause button is hidden.
            Assert.Null(Player.Find("btnPause"));
            TurnHelpPages(4);
            Tap("btnPause");
            Engine.Run(2);
            Tap("btnResume");
            Engine.Run(2.5f);

            Assert.Null(Player.Find("Pause"));
            Assert.NotNull(Player.Find("btnPause"));
        }
    }
}
