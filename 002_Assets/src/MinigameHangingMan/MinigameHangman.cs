/*
 * Runs a hangman quiz. Start copies and optionally shuffles the questions, then builds the GUI,
 * one tile per letter of the current word and an on-screen keyboard from Quizdata.charset. Each
 * key press goes to VirtualKeyPress, which either reveals matching letters or advances the hangman
 * image. EndQuestion runs when the word is complete or after six misses; it hides the keyboard and
 * may offer continue. NextQuestion then resets the keyboard, counters and tiles, which are shared
 * state rebuilt for each question.
 */
using System.Collections.Generic;
using Obrerix.Proto;
using UnityEngine;

namespace MinigameHangingMan {
  public class MinigameHangman : MonoBehaviour {
    public Texture2D HangmanGUITexture;
    public TextAsset HangmanGUITextureData;
    public HangmanQuizData Quizdata;

    /// <summary>
    ///   The image files of the SpriteSheet Texture.
    /// </summary>
    public Texture2D HangmanGuiInstruction;

    /// <summary>
    ///   The layout information files of the Sprites.
    /// </summary>
    public TextAsset HangmanGeoquizGuiInstructionData;

    /// <summary>
    /// Parallel lists holding one tile per non-space character of the current word, in word order:
    /// an underscore sprite plus a hidden letter label. They line up index for index with
    /// activeWord.
    /// </summary>
    public readonly List<GuiLabel> wordLetterLabelList = new List<GuiLabel>();
    public readonly List<GuiSprite> wordLetterSpriteList = new List<GuiSprite>();
    /// <summary>
    /// Parallel to charset: a space gets null in both lists, so index i always refers to
    /// charset[i].
    /// </summary>
    private readonly List<GuiLabel> keyLabels = new List<GuiLabel>();
    private readonly List<GuiSprite> keySprites = new List<GuiSprite>();
    private readonly List<HangmanQuestionData> selectedQuestions = new List<HangmanQuestionData>();
    private SpriteSheet HangManGUI;
    private string activeWord;
    private GuiSprite continueButton;
    private SpriteInfo correctSprite;
    private GuiSprite exitButton;
    private GuiSprite hangmanSprite;
    private GuiLabel hintLabel;
    /// <summary>
    /// Wrong guesses on the current question. It picks the hangman image and ends the question
    /// after the sixth miss.
    /// </summary>
    private int mistakes;
    private SpriteInfo neutralSprite;
    /// <summary>
    /// Index into selectedQuestions of the question being played.
    /// </summary>
    private int questionToDo;
    /// <summary>
    /// Count of revealed tiles; the word is solved when it equals activeWord.Length.
    /// </summary>
    private int rightLettersCount;
    private GuiContainer root;
    private SpriteInfo wrongSprite;
    private MinigamePauseOverlay Pause;
    private MinigameHudOverlay Hud;
    private GuiInstructionBox instructionBox;

    /// <summary>
    /// Returns cell index of a cols by rows grid laid over bounds, filled row by row. Example:
    /// bounds 1000 by 300 at the origin, 10 columns, 3 rows, index 13 gives row 1, column 3, so the
    /// cell is at (300, 100) and is 100 by 100. Indices past cols * rows fall outside bounds.
    /// </summary>
    public Rect GetRectForItem(Rect bounds, int index, int cols, int rows) {
      int row = index / cols;
      int column = index % cols;
      float itemWidth = bounds.width / cols;
      float itemHeight = bounds.height / rows;
      return new Rect(bounds.x + (column * itemWidth), bounds.y + (row * itemHeight), itemWidth, itemHeight);
    }

    /// <summary>
    /// Destroys the previous word's tiles. It must run before CreateWordLabel, which appends to the
    /// same lists.
    /// </summary>
    private void CleanWordLetter() {
      for (int i = 0; i < wordLetterSpriteList.Count; i++) {
        Destroy(wordLetterLabelList[i].gameObject);
        Destroy(wordLetterSpriteList[i].gameObject);
      }

      wordLetterLabelList.Clear();
      wordLetterSpriteList.Clear();
    }

    /// <summary>
    /// Builds the tiles for the current question and rebuilds activeWord from its non-space
    /// characters, each passed through the equality table. A space makes no tile and adds nothing
    /// to activeWord, but still uses up a grid cell and so leaves a gap. The grid has 14 columns
    /// and switches to two rows when the word is longer than 14 characters, which halves the tile
    /// height.
    /// </summary>
    private void CreateWordLabel() {
      Rect bound = BoundsHelper.Padding(root.RelativeToAbsolute(Rect.MinMaxRect(0f, 0.25f, 1f, 0.5f)), 80.0f, 0.0f);
      int wLength = selectedQuestions[questionToDo].Word.Length;
      HangmanQuestionData thisQuestion = selectedQuestions[questionToDo];
      activeWord = string.Empty;
      for (int i = 0; i < wLength; i++) {
        if (!thisQuestion.Word[i].ToString().Equals(" ")) {
          GuiSprite ul = root.CreateSprite(false, HangManGUI, "underscore");
          ul.Bounds = BoundsHelper.Padding(GetRectForItem(bound, i, 14, wLength > 14 ? 2 : 1), 10f);
          GuiLabel lab = root.CreateLabel(false, MonoSingleton<Global>.Instance.FontNormal);
          lab.Bounds = ul.Bounds;
          lab.Z = -0.5f;
          lab.FontSize = lab.Height*0.8f;
          lab.HorizontalAlignment = HorizontalAlignment.Center;
          lab.VerticalAlignment = VerticalAlignment.Middle;
          // The label shows the character as written, uppercased, while activeWord holds the
          // sanitized form used for matching.
          lab.Text = thisQuestion.Word[i].ToString().ToUpper();
          activeWord += Quizdata.EqTable.SanitizeCharacter(thisQuestion.Word[i]);
          lab.Color = Color.black;
          lab.Visible = false;
          wordLetterLabelList.Add(lab);
          wordLetterSpriteList.Add(ul);
        }
      }
    }

    /// <summary>
    /// Hides the keyboard so no more guesses can be made. Continue is offered only if the next
    /// index is below both CountLimit and the number of questions.
    /// </summary>
    private void EndQuestion() {
      HideKeyboard();
      if ((questionToDo + 1) < Quizdata.CountLimit && (questionToDo + 1) < selectedQuestions.Count) {
        continueButton.Visible = true;
      }
      exitButton.Visible = true;
    }

    private void HideKeyboard() {
      for (int i = 0; i < keySprites.Count; i++) {
        if (keySprites[i] != null) {
          keySprites[i].Visible = false;
          keyLabels[i].Visible = false;
        }
      }
    }

    /// <summary>
    /// The order matters: the keyboard is re-enabled and the index advanced, then the old tiles are
    /// destroyed before new ones are built and the counters reset.
    /// </summary>
    private void NextQuestion() {
      ResetKeyboard();
      questionToDo++;
      hintLabel.Text = selectedQuestions[questionToDo].Hint;
      hangmanSprite.Sprite.SetSprite(HangManGUI, "hangman0");
      continueButton.Visible = false;
      exitButton.Visible = true;
      CleanWordLetter();
      CreateWordLabel();
      mistakes = 0;
      rightLettersCount = 0;
    }

    [JetBrains.Annotations.UsedImplicitly]
    private void OnDestroy() {
      if (root != null) {
        Destroy(root.gameObject);
      }
    }

    private void OnContinueButtonTap() {
      NextQuestion();
    }

    /// <summary>
    /// Resumes directly, with no confirmation box and no score stored.
    /// </summary>
    private void OnExitButtonTap() {
      Minigames.ResumeGame();
    }

    /// <summary>
    /// Restores every key to its neutral look and makes it tappable again; the null slots for
    /// spaces are skipped.
    /// </summary>
    private void ResetKeyboard() {
      for (int i = 0; i < keySprites.Count; i++) {
        if (keySprites[i] != null) {
          keySprites[i].Visible = true;
          keySprites[i].Sprite.SetSprite(neutralSprite);
          keySprites[i].Interactive = true;
          keyLabels[i].Visible = true;
        }
      }
    }

    private void Start() {
      mistakes = 0;

      HangManGUI = SpriteSheet.Load(HangmanGUITexture, HangmanGUITextureData.text);
      correctSprite = HangManGUI.GetSpriteInfo("correct");
      neutralSprite = HangManGUI.GetSpriteInfo("neutral");
      wrongSprite = HangManGUI.GetSpriteInfo("wrong");

      // Shuffle is applied to this copied list, never to Quizdata.Questions itself.
      foreach (var q in Quizdata.Questions) {
        selectedQuestions.Add(q);
      }

      if (Quizdata.Shuffle) {
        selectedQuestions.Shuffle();
      }

      // Create root container
      root = MonoSingleton<Global>.Instance.Gui.Window.CreateContainer();
      root.name = "MainInterface";
      root.Z = 1f;

      // Continue button
      continueButton = root.CreateSprite(true, HangManGUI, "btn_Continue");
      continueButton.Bounds = BoundsHelper.Fit(
        BoundsHelper.Padding(continueButton.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), 50f),
        continueButton.OriginalSize,
        FitType.BottomLeft, 2f
        );
      continueButton.TouchTap += OnContinueButtonTap;
      continueButton.Visible = false;
      continueButton.Localizable = true;

      // Exit button
      exitButton = root.CreateSprite(true, HangManGUI, "btn_Exit");
      exitButton.Bounds = BoundsHelper.Fit(
        BoundsHelper.Padding(exitButton.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), 50f),
        exitButton.OriginalSize,
        FitType.BottomRight, 2f
        );
      exitButton.TouchTap += OnExitButtonTap;
      exitButton.Visible = true;
      exitButton.Localizable = true;

      //Create background sprite
      GuiSprite backGround = root.CreateSprite(false, HangManGUI, "background");
      backGround.Bounds = backGround.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f));
      backGround.Z = 2f;

      questionToDo = 0;

      // Create hint label
      hintLabel = root.CreateLabel(false, MonoSingleton<Global>.Instance.FontNormal);
      hintLabel.Bounds =
        BoundsHelper.Padding(
          hintLabel.RelativeToAbsolute(Rect.MinMaxRect(0.0f, 0.05f, 0.75f, 0.35f)), 180.0f, 40.0f);
      hintLabel.HorizontalAlignment = HorizontalAlignment.Left;
      hintLabel.VerticalAlignment = VerticalAlignment.Middle;
      hintLabel.FontSize = (hintLabel.Height/2)*0.65f;
      // Reading index 0 here needs at least one question in Quizdata.
      hintLabel.Text = selectedQuestions[questionToDo].Hint;
      hintLabel.WordWrap = true;
      hintLabel.Color = Color.grey;

      // Create hangman sprite
      hangmanSprite = root.CreateSprite(false, HangManGUI, "hangman0");
      hangmanSprite.Bounds = BoundsHelper.Fit(
        BoundsHelper.Padding(
          hangmanSprite.RelativeToAbsolute(Rect.MinMaxRect(0.66f, 0.1f, 1f, 0.35f)), 20.0f),
        hangmanSprite.OriginalSize,
        FitType.BestFit, 1f);

      CreateWordLabel();

      //KeyBoard creation
      Rect keyBoardRect =
        BoundsHelper.Padding(
          root.RelativeToAbsolute(Rect.MinMaxRect(0.0f, 0.55f, 1f, 1f)), 30.0f);
      // Each key's grid cell comes from its index in charset, with 10 keys per row over 3 rows, so
      // a space in charset leaves an empty cell.
      for (int i = 0; i < Quizdata.charset.Length; i++) {
        char currentChar = Quizdata.charset[i];

        if (!currentChar.Equals(' ')) {
          // Create key sprite
          GuiSprite sprite = root.CreateSprite(true, HangManGUI, "neutral");
          sprite.Bounds = BoundsHelper.Padding(GetRectForItem(keyBoardRect, i, 10, 3), 10.0f);
          // ii copies the loop counter so each key's handler keeps its own index; capturing i
          // directly could share one variable across all the handlers.
          int ii = i;
          sprite.TouchTap += () => VirtualKeyPress(ii, currentChar);
          keySprites.Add(sprite);

          // Create key label
          GuiLabel lab = root.CreateLabel(false, MonoSingleton<Global>.Instance.FontNormal);
          lab.Bounds = sprite.Bounds;
          lab.Z = -0.5f;
          lab.Color = Color.black;
          lab.FontSize = lab.Height*0.8f;
          lab.HorizontalAlignment = HorizontalAlignment.Center;
          lab.VerticalAlignment = VerticalAlignment.Middle;
          lab.Text = currentChar.ToString().ToUpper();
          keyLabels.Add(lab);
        }
        else {
          keySprites.Add(null);
          keyLabels.Add(null);
        }
      }

      root.Add(hintLabel);

      SpriteSheet instructionSheet = SpriteSheet.Load(HangmanGuiInstruction, HangmanGeoquizGuiInstructionData.text);
      var instructions = new[] {"helpimage1", "helpimage2", "helpimage3"};
      var instructionTexts = new[] {
  "You must find a missing word.",
  "Tap on the letters to choose the ones that make up the missing word.",
  "A valid letter turns the key green, an invalid one turn the key red."
};

      Pause = MinigamePauseOverlay.Create(root);
      Pause.Container.Z = -40f;

      Hud = MinigameHudOverlay.Create(root);
      Hud.Container.Z = -20f;
      Hud.Visible = true;

      Hud.OnPauseButtonOnTouchRelease = () => {
                                          Pause.Open();
                                        };
      Hud.OnInfoButtonOnTouchRelease = () => {
                                             Hud.Visible = false;
                                             instructionBox = root.CreateInstructionBox(
                                               instructionSheet, instructions, instructionTexts,
                                               x => Hud.Visible = x, -2f);
                                             instructionBox.Localizable = true;
                                           };
      instructionBox = root.CreateInstructionBox(instructionSheet, instructions, instructionTexts, x => Hud.Visible = x,
        -2f);
      instructionBox.Localizable = true;
      Minigames.OnStart();
    }

    private void Update() {}

    /// <summary>
    /// Either marks the key correct and reveals every tile whose character matches, counting each
    /// one, or marks it wrong and advances the hangman image. The key is then disabled so the same
    /// letter can't be counted twice. Example: for activeWord "LEVEL", pressing L reveals tiles 0
    /// and 3 and adds 2 to rightLettersCount.
    /// </summary>
    private void VirtualKeyPress(int index, char currentChar) {
      GuiSprite k = keySprites[index];
      // Both sides are uppercased, so case in the charset or the word doesn't matter.
      string aw = activeWord.ToUpper();
      if (aw.Contains(currentChar.ToString().ToUpper())) {
        k.Sprite.SetSprite(correctSprite);
        for (int i = 0; i < aw.Length; i++) {
          if (aw[i] == char.ToUpper(currentChar)) {
            wordLetterLabelList[i].Visible = true;
            rightLettersCount++;
            if (rightLettersCount == activeWord.Length) {
              EndQuestion();
            }
          }
        }
      }
      else {
        k.Sprite.SetSprite(wrongSprite);
        mistakes++;
        // The image name follows the miss count, so the third miss shows "hangman3".
        hangmanSprite.Sprite.SetSprite(HangManGUI, "hangman" + mistakes);
        // The sixth miss ends the question.
        if (mistakes > 5) {
          EndQuestion();
        }
      }
      k.Interactive = false;
    }
  }
}
