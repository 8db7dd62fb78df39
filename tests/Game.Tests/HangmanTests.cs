/*
 * Plays Hangman by reading Player.Dump, a text listing of the GUI, with regular expressions:
 * labels give letters and their positions, and sprites give key feedback and the gallows stage.
 * Open starts the scene, turns off shuffling on the loaded quiz and reloads the level so the
 * questions come in order. Press taps a key at its centre and reads the sprite drawn at its
 * corner. Tests cover reaching the game from the carousel, revealing letters, misses, moving
 * through questions within CountLimit, pause, info and exit to the menu or a scenario.
 */
using System.Linq;
using System.Text.RegularExpressions;
using EasyScript;
using Host;
using MinigameHangingMan;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Hangman played through the start, reading the screen as dump shows it. Opened directly its
    // questions come unshuffled: AVALIAÇÃO, QUOTATION, TRADE FAIR (CountLimit 3 of 4).
    [Collection("Engine")]
    public class HangmanTests : Played
    {
        private static HangmanQuizData Quiz
        {
            get { return Find<MinigameHangman>().Quizdata; }
        }

        private void Open()
        {
            // The quiz asset stays loaded: the scene opened again takes its questions in order.
            Scenes.Start(prefs, HangmanScene.Name);
            // Shuffle must be off before LoadLevel builds the questions again, or their order
            // would not be fixed.
            Quiz.Shuffle = false;
            Application.LoadLevel(HangmanScene.Name);
            Engine.Run(1);
            TurnHelpPages(3);
        }

        // The labels on screen whose text matches, as (x, y, width, height, text).
        private static Match[] Labels(string text)
        {
            // A dump label line reads GuiLabel x,y wxh "text": groups 1 to 4 are the numbers and
            // group 5 the text; text is itself a pattern, so "." matches any single-character
            // label.
            return Regex.Matches(Player.Dump(), "GuiLabel (\\d+),(\\d+) (\\d+)x(\\d+) \"(" + text + ")\"").Cast<Match>().ToArray();
        }

        private static int At(Match label, int group)
        {
            return int.Parse(label.Groups[group].Value);
        }

        // The keys are the labels in the lower half of the screen.
        private static Match[] Keys(string letter = ".")
        {
            // Labels whose dump y lies past half the screen height are the keys; the word's slots
            // sit above that line.
            return Labels(letter).Where(l => At(l, 2) > Screen.height / 2).ToArray();
        }

        private static string Press(string letter)
        {
            var key = Keys(letter).Single();
            // Returns the name of the sprite drawn at the key's own top-left position, such as
            // correct or wrong.
            Player.Tap(At(key, 1) + At(key, 3) / 2, At(key, 2) + At(key, 4) / 2);
            return Regex.Match(Player.Dump(), "GuiSprite " + key.Groups[1] + "," + key.Groups[2] + " \\d+x\\d+ sprite (\\w+)").Groups[1].Value;
        }

        // The letters shown in the word's slots, left to right.
        private static string Revealed()
        {
            // Single-character labels above the middle, sorted by x; spaces and unrevealed slots,
            // drawn as underscore sprites, add nothing, so TRADE FAIR reads TRADEFAIR.
            return string.Concat(Labels(".").Where(l => At(l, 2) < Screen.height / 2).OrderBy(l => At(l, 1)).Select(l => l.Groups[5].Value));
        }

        private static string Gallows()
        {
            return Regex.Match(Player.Dump(), "sprite (hangman\\d)").Groups[1].Value;
        }

        [Fact]
        public void FromTheMinigameCarouselTheHelpComesFirstThenHintSlotsGallowsAndKeyboard()
        {
            Scenes.Start(prefs, "SceneMenu");
            Engine.Run(4.5f);
            Tap("Minigames", 1.5f);
            for (var i = 0; i < 3; i++)
            {
                // Three leftward drags move the carousel on to the Hangman frame, which the tap at
                // the centre opens.
                Player.Drag(800, 400, 300, 400);
            }
            Engine.Run(1);
            Player.Tap(512, 400);
            Engine.Run(2);
            Assert.Equal(HangmanScene.Name, Scenes.Current);

            TurnHelpPages(3);
            // Reached from the menu the order is not fixed, so the shown question is found by its
            // hint; its underscore sprites count every non-space letter.
            var question = Quiz.Questions.Single(q => Player.Find(q.Hint) != null);
            Assert.Equal(question.Word.Count(c => c != ' '), Regex.Matches(Player.Dump(), "sprite underscore").Count);
            Assert.Equal("", Revealed());
            Assert.Equal("hangman0", Gallows());
            // The keyboard holds every character of the quiz charset but the space, in the order
            // the dump lists them.
            Assert.Equal(Quiz.charset.Replace(" ", ""), string.Concat(Keys().Select(k => k.Groups[5].Value)));
        }

        [Fact]
        public void AKeyRevealsEveryMatchEvenAccentedAndAMissDrawsTheNextStageOnlyOnce()
        {
            Open();
            // A in AVALIAÇÃO also reveals Ã: three plain A's plus the accented one, in slot order.
            Assert.Equal("correct", Press("A"));
            Assert.Equal("AAAÃ", Revealed());

            Assert.Equal("wrong", Press("Z"));
            Assert.Equal("hangman1", Gallows());
            // Z and A were already tried; pressing them again changes neither the gallows nor the
            // word.
            Press("Z");
            Press("A");
            Assert.Equal("hangman1", Gallows());
            Assert.Equal("AAAÃ", Revealed());
        }

        [Fact]
        public void TheWholeWordOrTheSixthMissEndsTheQuestionAndContinueGoesOnWithinCountLimit()
        {
            Open();
            foreach (var letter in "AVLIC")
            {
                Press(letter.ToString());
            }
            Assert.Null(Player.Find("btn_Continue"));
            Press("O");
            Assert.Equal("AVALIAÇÃO", Revealed());
            Assert.Empty(Keys());

            Tap("btn_Continue");
            Assert.NotNull(Player.Find(Quiz.Questions[1].Hint));
            Assert.Equal("", Revealed());
            // Five misses on QUOTATION leave the keyboard up; H is the sixth, drawing hangman6 and
            // removing every key.
            foreach (var letter in "BCDFG")
            {
                Assert.Equal("wrong", Press(letter.ToString()));
            }
            Assert.NotEmpty(Keys());
            Press("H");
            Assert.Equal("hangman6", Gallows());
            Assert.Empty(Keys());

            // Continue resets the gallows for TRADE FAIR; completing it, the last question within
            // CountLimit 3, shows Exit but no Continue.
            Tap("btn_Continue");
            Assert.Equal("hangman0", Gallows());
            Assert.Equal("correct", Press("A"));
            foreach (var letter in "TRDEFI")
            {
                Press(letter.ToString());
            }
            Assert.Equal("TRADEFAIR", Revealed());
            Assert.Null(Player.Find("btn_Continue"));
            Assert.NotNull(Player.Find("btn_Exit"));
        }

        [Fact]
        public void PauseResumesOrExitsToTheMenuAndInfoShowsTheHelpAgain()
        {
            Open();
            // The waits let the pause overlay open and close before the next tap.
            Tap("btnPause", 2.5f);
            Tap("btnResume", 2.5f);
            Assert.Null(Player.Find("btnResume"));
            Assert.Equal("correct", Press("A"));

            Tap("iconInfo");
            TurnHelpPages(3);
            Tap("btnPause", 2.5f);
            Tap("btnExitMainMenu", 3);
            Assert.Equal("SceneMenu", Scenes.Current);
        }

        [Fact]
        public void TheExitButtonLeavesForTheMenuWhenNoScenarioRuns()
        {
            Open();
            // With no scenario running, Exit returns to the menu with no confirmation tapped.
            Tap("btn_Exit", 2);
            Assert.Equal("SceneMenu", Scenes.Current);
        }

        [Fact]
        public void AScenarioScriptStartsItAndTheExitButtonReturnsToTheScenario()
        {
            StartFair(2);
            // Player.Tap returns false once SpeechClick is gone, ending the loop; at most ten
            // speech boxes are tapped.
            for (var i = 0; i < 10 && Player.Tap("SpeechClick"); i++)
            {
                Engine.Run(0.5f);
            }
            // Runs a one-line script through the GameManager's interpreter to open the minigame as
            // a scenario would.
            Find<GameManager>().Script.Run(EasyProgram.FromEasy("StartMinigame(\"Hangman\");", "test"));
            Engine.Run(3);
            Assert.Equal(HangmanScene.Name, Scenes.Current);

            TurnHelpPages(3);
            // Exiting here returns to SceneGameplay with the game state still present.
            Tap("btn_Exit", 2);
            Assert.Equal("SceneGameplay", Scenes.Current);
            Assert.NotNull(Global.Instance.GameState);
        }
    }
}
