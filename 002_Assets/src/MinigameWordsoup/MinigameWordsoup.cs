/*
 * Runs a word-search minigame. Start builds the board from quiz data, the tip list, an exit button
 * and the HUD, pause and instruction overlays, and subscribes to the InputManager's press and
 * release events. A press records the start tile, Update stretches a red line while the mouse is
 * held, and the release reads the letters between the start and end tiles and checks them,
 * forwards or reversed, against unfound answers. A match turns the line green, leaves it on the
 * board, marks the tip and starts a new line. Exiting stores the found fraction as the score.
 */
namespace MinigameWordsoup
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JetBrains.Annotations;
    using Obrerix.Proto;
    using UnityEngine;

    public class MinigameWordsoup : MonoBehaviour
    {
        /// <summary>
        /// Colour of the line for a found word. Lines start in WrongLineColor while they are being
        /// dragged.
        /// </summary>
        private readonly Color CorrectLineColor = new Color32(0x47, 0xC2, 0x59, 0xFF);

        private readonly Color WrongLineColor = new Color32(0xFF, 0x3A, 0x30, 0xFF);

        /// <summary>
        /// Upper-cased answers already found. The list keeps a word from counting twice and is the
        /// numerator of the score.
        /// </summary>
        private readonly List<string> completeList = new List<string>();

        public TextAsset WordsoupGuiData;

        public Texture2D WordsoupGuiInstruction;

        public TextAsset WordsoupGuiInstructionData;

        public Texture2D WordsoupGuiTexture;

        public WordsoupQuizData quizData;

        private SpriteSheet wordsoupSheet;

        /// <summary>
        /// Defaults to Playing, the enum's first value. Finished stops press, release and drag
        /// handling.
        /// </summary>
        private MinigameWordsoup.GameState currentState;

        private bool dragging;

        private GuiSprite exitButton;

        private GuiInstructionBox instructionBox;

        private GuiWordList wordList;

        /// <summary>
        /// The line being dragged. Each match leaves it in place and a new one takes its role.
        /// </summary>
        private GuiLine line;

        private GuiContainer root;

        private WordsoupTile selectedTile;

        private Vector2 startPosition;

        private WordsoupTile startTile;

        private WordsoupBoard wordsoupBoard;

        private MinigameHudOverlay Hud;
        private MinigamePauseOverlay Pause;
        
        /// <summary>
        /// The game is Finished once as many answers have been found as there are questions.
        /// </summary>
        private void CheckWin()
        {
            if (this.completeList.Count == this.quizData.questions.Count)
            {
                Debug.Log("Win");
                this.currentState = GameState.Finished;
            }
        }

        private void CreateNewLine()
        {
            this.line = this.root.CreateLine();
            this.line.Color = this.WrongLineColor;
            this.line.Thickness = 15f;
            this.line.Bounds = this.line.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f));
            this.line.Z = 2f;
        }

        /// <summary>
        /// The score is the found fraction, stored under companyScore; for example, 3 of 4 words
        /// gives 0.75. With zero questions the float division gives NaN.
        /// </summary>
        private void ExitConfirmation(bool confirmed)
        {
            if (!confirmed)
            {
                return;
            }

            var score = (float)this.completeList.Count / this.quizData.questions.Count;

            Minigames.SetValue("companyScore", score);
            Minigames.ResumeGame();
        }

        /// <summary>
        /// Destroys the GUI root and, when an InputManager exists, unsubscribes both handlers so
        /// its events no longer reach this component.
        /// </summary>
        [UsedImplicitly]
        private void OnDestroy()
        {
            if (this.root != null)
            {
                Destroy(this.root.gameObject);
            }
            if (MonoSingleton<InputManager>.InstanceWithoutCreate != null)
            {
                MonoSingleton<InputManager>.Instance.GameObjectPress -= this.OnGameObjectPress;
                MonoSingleton<InputManager>.Instance.GameObjectRelease -= this.OnGameObjectRelease;
            }
        }

        /// <summary>
        /// After a win this exits at once with a score of 1. Otherwise it asks first, and only YES
        /// records the partial fraction.
        /// </summary>
        private void OnExitButtonTap()
        {
            if (this.currentState == GameState.Finished)
            {
                this.ExitConfirmation(true);
            }
            else
            {
                this.root.CreateMessageBox(
                    MonoSingleton<Global>.Instance.GuiSpriteSheet,
                    MonoSingleton<Global>.Instance.FontNormal,
                    "Are you sure you want to give up and exit the minigame?",
                    this.ExitConfirmation,
                    -3,
                    "YES",
                    "NO");
            }
        }

        /// <summary>
        /// Remembers the pressed tile as the start of a word. A press on anything that is not a
        /// tile leaves startTile unchanged.
        /// </summary>
        private void OnGameObjectPress(GameObject go, RaycastHit hit)
        {
            if (this.currentState != GameState.Playing)
            {
                return;
            }

            if (go != null)
            {
                var tile = go.GetComponent<WordsoupTile>();
                if (tile != null)
                {
                    this.startTile = tile;
                }
            }
        }

        private void OnGameObjectRelease(GameObject go, RaycastHit hit)
        {
            if (this.currentState != GameState.Playing)
            {
                return;
            }

            WordsoupTile endTile = null;

            if (go != null)
            {
                var tile = go.GetComponent<WordsoupTile>();
                if (tile != null)
                {
                    endTile = tile;
                }
            }

            if (this.startTile != null && endTile != null)
            {
                // GetWord returns an empty string unless the two tiles share a row, a column or an
                // exact diagonal.
                var word = this.wordsoupBoard.GetWord(this.startTile, endTile);
                if (!string.IsNullOrEmpty(word))
                {
                    // Both sides are upper-cased so case does not matter. The reversed check lets
                    // a word be dragged from either end; dragging from E to H over HOUSE reads
                    // ESUOH, whose reverse matches.
                    word = word.ToUpperInvariant();
                    for (var i = 0; i < this.quizData.questions.Count; i++)
                    {
                        var question = this.quizData.questions[i];
                        var answer = question.Word.ToUpperInvariant();
                        if ((answer == word || answer == SystemHelper.ReverseString(word)) && !this.completeList.Contains(answer))
                        {
                            this.completeList.Add(answer);

                            this.line.Color = this.CorrectLineColor;
                            // Snaps the line to the tiles' centres by adding half the tile size to
                            // each tile's X and Y.
                            this.line.SetLine(
                                new Vector2(this.startTile.X, this.startTile.Y)
                                + (this.startTile.Size / 2f),
                                new Vector2(endTile.X, endTile.Y)
                                + (endTile.Size / 2f)
                                );

                            this.wordList.MarkCorrect(i);
                            // A fresh line is made so the green one stays on screen as a record of
                            // the find.
                            this.CreateNewLine();
                            this.CheckWin();
                            // Stops at the first match, so one selection finds at most one
                            // question.
                            break;
                        }
                    }
                }
            }

            // After every release during play the active line is cleared and the start forgotten,
            // whether or not a word matched. After a match this clears the new line, not the green
            // one.
            this.line.SetLine(Vector2.zero, Vector2.zero);
            this.startTile = null;
        }

        [UsedImplicitly]
        private void Start()
        {
            wordsoupSheet = SpriteSheet.Load(WordsoupGuiTexture, WordsoupGuiData.text);
            this.root = MonoSingleton<Global>.Instance.Gui.Window.CreateContainer();
            this.root.name = "MainInterface";
            var background = this.root.CreateSprite(true, this.wordsoupSheet, "background");
            background.Z = 5f;
            background.Bounds = background.RelativeToAbsolute(Rect.MinMaxRect(0, 0, 1, 1));

            wordsoupBoard = WordsoupBoard.Create(MonoSingleton<Global>.Instance.Gui, this.wordsoupSheet, MonoSingleton<Global>.Instance.FontNormal, this.quizData);
            root.Add(wordsoupBoard);
            wordsoupBoard.Z = 2f;
            // The word list is placed 0.05 in relative units to the right of the board's right
            // edge.
            var maxX = wordsoupBoard.AbsoluteToRelative(wordsoupBoard.BoardBounds).xMax;
            this.wordList = this.root.CreateWordList(
                this.wordsoupSheet, 
                MonoSingleton<Global>.Instance.FontNormal, 
                "slice", 
                "roundbullet", 
                0.3f, 
                maxX + 0.05f,
                this.quizData.questions.Select(question => question.Tip).ToArray());

            this.exitButton = this.root.CreateSprite(true, this.wordsoupSheet, "btn_Exit");
            this.exitButton.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(this.exitButton.RelativeToAbsolute(Rect.MinMaxRect(0, 0, 1, 1)), 50), this.exitButton.OriginalSize, FitType.BottomRight, 2);
            this.exitButton.TouchTap += this.OnExitButtonTap;
            this.exitButton.Visible = true;
            this.exitButton.Bottom = this.wordsoupBoard.BoardBounds.yMax;
            this.exitButton.Localizable = true;

            this.CreateNewLine();
            MonoSingleton<InputManager>.Instance.GameObjectPress += this.OnGameObjectPress;
            MonoSingleton<InputManager>.Instance.GameObjectRelease += this.OnGameObjectRelease;

            var instructionSheet = SpriteSheet.Load(WordsoupGuiInstruction, WordsoupGuiInstructionData.text);
            var instructions = new[] { "helpimage1", "helpimage2", "helpimage3", "helpimage4" };
            var instructionTexts = new[] {
                "You must find the words on the board that are highlighted on the word list.",
                "Tap on the word list to make it slide in and out of view.",
                "Drag over the board to select a word you find.",
                "Words can be horizontal, vertical and diagonal. They can also be written from left to right and right to left."
            };

            this.Pause = MinigamePauseOverlay.Create(this.root);
            this.Pause.Container.Z = -40;
            this.Hud = MinigameHudOverlay.Create(this.root);
            this.Hud.Container.Z = -20;
            this.Hud.Visible = true;
            // This pause button only opens the overlay. No flag here stops input while it is open.
            this.Hud.OnPauseButtonOnTouchRelease = () =>
            {
                this.Pause.Open();
            };

            this.Hud.OnInfoButtonOnTouchRelease = () =>
            {
                this.Hud.Visible = false;
                // The info button hides the HUD and opens a new instruction box whose callback
                // sets the HUD's visibility again.
                this.instructionBox = root.CreateInstructionBox(instructionSheet, instructions, instructionTexts, (x) => this.Hud.Visible = x, -2);
                this.instructionBox.Localizable = true;
            };

            // The instructions are shown once as the game starts.
            this.instructionBox = root.CreateInstructionBox(instructionSheet, instructions, instructionTexts, (x) => this.Hud.Visible = x, -2);
            this.instructionBox.Localizable = true;

            Minigames.OnStart();
        }

        /// <summary>
        /// Tracks mouse button 0 directly, stretching the line from the press point to the pointer.
        /// The InputManager release handler then decides whether the line stays.
        /// </summary>
        private void Update()
        {
            if (this.currentState == GameState.Playing)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    this.startPosition = root.Gui.MousePosition;
                    this.dragging = true;
                }

                if (Input.GetMouseButtonUp(0))
                {
                    this.dragging = false;
                }

                if (this.dragging)
                {
                    this.line.SetLine(this.startPosition, root.Gui.MousePosition);
                }
            }
        }

        private enum GameState
        {
            Playing,

            Finished
        }
    }
}
