/*
 * Runs a globe quiz: Start loads the questions from QuizData once, and the player answers each one
 * by tapping a point on the Earth collider. ChangeState drives the screen through Title, Play,
 * Feedback and back to Play, then on to Scores, with Image as a side state reached by tapping the
 * hint image. Taps arrive through InputManager's tap event and through GUI sprite tap handlers,
 * and each handler checks currentState before acting. EvaluateAnswer turns the tapped point into a
 * coordinate, places the markers and adds to score and errorDistance. The exit path hands score to
 * Minigames before resuming.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Obrerix.Proto;
using UnityEngine;

namespace MinigameGeo {
  public class SceneMinigameGeo : MonoBehaviour {
    /// <summary>
    /// Title waits for a tap to start, Play takes an answer on the globe, Image shows the hint
    /// image enlarged, Feedback shows the result of one answer and Scores shows the totals. None is
    /// only the value held before the first ChangeState.
    /// </summary>
    private enum GameState {
      None,
      Title,
      Play,
      Image,
      Feedback,
      Scores
    }

    /// <summary>
    /// A miss of this many kilometres or more adds nothing to score; a shorter miss earns a share
    /// that falls linearly with distance.
    /// </summary>
    private const int MaxQuestionErrorDistance = 10000;

    /// <summary>
    /// ResultColor tints the final score text, RightColor and WrongColor tint the feedback message,
    /// and TitleColor is the starting color of the info and counter labels.
    /// </summary>
    private readonly Color ResultColor = new Color(0.95f, 0.95f, 0.75f);
    private readonly Color RightColor = new Color(0.30f, 0.95f, 0.30f);
    private readonly Color TitleColor = Color.white;
    private readonly Color WrongColor = new Color(0.95f, 0.30f, 0.30f);
    /// <summary>
    /// Filled once by FetchQuestionsFromQuiz in Start. questionCounter indexes into it, and its
    /// Count divides each question's share of the score.
    /// </summary>
    private readonly List<GeoQuestionData> questions = new List<GeoQuestionData>();

    [UsedImplicitly]
    public CameraController CameraController;

    [UsedImplicitly]
    public SphereCollider EarthCollider;

    /// <summary>
    /// Contains the layout information of the SpriteSheet.
    /// </summary>
    [UsedImplicitly]
    public TextAsset GeoGuiData;

    /// <summary>
    /// Contains the Texture of the SpriteSheet.
    /// </summary>
    [UsedImplicitly]
    public Texture2D GeoGuiTexture;

    /// <summary>
    /// Contains the Texture of the Quiz Instruction SpriteSheet.
    /// </summary>
    public Texture2D GeoquizGuiInstruction;

    /// <summary>
    /// Contains the layout information of the instruction SpriteSheet.
    /// </summary>
    public TextAsset GeoquizGuiInstructionData;

    [UsedImplicitly]
    public EarthMarkers Markers;

    [UsedImplicitly]
    public GeoQuizData QuizData;

    /// <summary>
    /// Sum of the rounded miss distances in kilometres over all wrong answers; correct answers add
    /// nothing.
    /// </summary>
    public int errorDistance;
    /// <summary>
    /// Fraction from 0 to 1 built up in EvaluateAnswer, where each question contributes at most 1 /
    /// questions.Count. It is shown as a whole percentage on the Scores screen and stored on exit.
    /// </summary>
    public float score;
    private MinigameHudOverlay Hud;
    private MinigamePauseOverlay Pause;
    private GuiSprite continueButton;
    private GameState currentState = GameState.None;
    private GuiSprite exitButton;
    private SpriteSheet geoSheet;
    private GuiLabel infoMessage;
    private GuiInstructionBox instructionBox;
    /// <summary>
    /// largeImageBounds and smallImageBounds are computed once in Start; Play puts the hint image
    /// in the small box and Image puts it in the large one.
    /// </summary>
    private Rect largeImageBounds;
    /// <summary>
    /// Zero-based index of the current question. It reaches questions.Count after the last answer,
    /// which sends the game to Scores.
    /// </summary>
    private int questionCounter;
    private GuiLabel questionCounterText;
    private GuiSprite questionImage;
    private GuiLabel questionText;
    private GuiContainer root;
    private Rect smallImageBounds;

    /// <summary>
    /// Runs the exit actions of the current state first, then stores nextState and runs its entry
    /// actions, so each caller only has to name the target state. Calling it with the state already
    /// current still runs both halves.
    /// </summary>
    private void ChangeState(GameState nextState) {
      switch (currentState) {
        case GameState.Feedback:
          continueButton.Visible = false;
          // Leaving Feedback for Scores clears the last question's image and text. Leaving for
          // Play keeps them, because ShowQuestion replaces them anyway.
          if (nextState == GameState.Scores) {
            questionImage.Visible = false;
            questionText.Text = string.Empty;
          }
          break;

        // Leaving Title swaps the start prompt for the question counter.
        case GameState.Title:
          infoMessage.Visible = false;
          questionCounterText.Visible = true;
          break;

        case GameState.Scores:
          break;
      }

      currentState = nextState;

      switch (currentState) {
        case GameState.None:
          break;

        case GameState.Title:
          // Entering Title resets all totals, so a round always starts from zero.
          score = 0f;
          errorDistance = 0;
          questionCounter = 0;

          infoMessage.Text = "Press anywhere to start the game";
          infoMessage.Localizable = true;
          infoMessage.ForceLocalize();
          infoMessage.Visible = true;
          // The globe can't be turned while the start prompt is up; Play turns it back on.
          CameraController.SetInteractive(false);
          break;

        case GameState.Play:
          // Resets the image to the small box because Play is also entered from Image.
          // ShowQuestion then rebuilds the display for the current index, which also clears the
          // info message and hides the continue button.
          questionImage.Bounds = smallImageBounds;
          CameraController.SetInteractive(true);
          ShowQuestion(questionCounter);
          break;

        case GameState.Image:
          questionImage.Bounds = largeImageBounds;
          break;

        case GameState.Feedback:
          // EvaluateAnswer has already set the message text and color; this step only shows the
          // message together with the continue button.
          infoMessage.Visible = true;
          continueButton.Visible = true;
          break;

        case GameState.Scores:
          CameraController.SetInteractive(false);
          infoMessage.Visible = true;
          infoMessage.Color = ResultColor;
          questionCounterText.Visible = false;
          // Example: a score of 0.6875 shows as 68%, because the cast truncates, and an
          // errorDistance of 2500 shows as 2500kms.
          infoMessage.Text = "Score: " + (int) (100f * score) + "%\nError: " + errorDistance + "kms!";
          break;
      }
    }

    /// <summary>
    /// Scores one answer. The hit point is moved into the tapped object's local space, so the
    /// coordinate doesn't change as the globe turns, and is then converted to a GeoCoordinate. The
    /// answer is tested against the question's latitude and longitude tolerances. This method only
    /// sets the message text and color; ChangeState(Feedback) shows the message.
    /// </summary>
    private void EvaluateAnswer(RaycastHit hitInfo) {
      Markers.Clear();

      Vector3 localHitPoint = hitInfo.transform.InverseTransformPoint(hitInfo.point);
      GeoCoordinate answerLocation = GeoCoordinate.FromSurfacePosition(localHitPoint);

      GeoQuestionData question = questions[questionCounter];
      GeoCoordinate correctLocation = question.Location;
      bool containsAnswer = correctLocation.Contains(answerLocation, question.ToleranceLatitude,
        question.ToleranceLongitude);
      float distance = GeoCoordinate.Distance(correctLocation, answerLocation);

      // Both coordinates are placed back on a sphere of the collider's radius, so the markers and
      // the line use the same scale as the globe.
      Vector3 correctPosition = correctLocation.GetSurfacePosition(EarthCollider.radius);
      Vector3 answerPosition = answerLocation.GetSurfacePosition(EarthCollider.radius);

      // The correct marker is always shown; the wrong marker and the connecting line appear only
      // on a miss.
      Markers.SetCorrectMarker(correctPosition);

      if (!containsAnswer) {
        Markers.SetWrongMarker(answerPosition);
        Markers.SetLine(correctPosition, answerPosition, distance, EarthCollider.radius);

        // Rounded once, so the message, the total and the score share all use the same whole
        // number.
        int distanceKm = Mathf.RoundToInt(distance);

        infoMessage.Text = "You missed the location by " + distanceKm + "kms!";
        infoMessage.Color = WrongColor;

        errorDistance += distanceKm;

        // Example with 4 questions and a 2500 km miss: (1 - 2500/10000) / 4 = 0.1875 is added. A
        // miss of 10000 km or more adds nothing, which also keeps the share from going negative.
        if (distanceKm < MaxQuestionErrorDistance) {
          score += (1f - distanceKm / (float) MaxQuestionErrorDistance) / questions.Count;
        }
      } else {
        // A hit within tolerance earns the full share, whatever its distance from the exact point.
        score += 1f / questions.Count;

        infoMessage.Text = "You have the correct location!";
        infoMessage.Color = RightColor;
      }
    }

    /// <summary>
    /// Callback for the exit message box, and also the direct exit path from Scores. On a yes
    /// answer it stores score under "cultureScore" and calls Minigames.ResumeGame; on a no answer
    /// it does nothing.
    /// </summary>
    private void ExitConfirmation(bool confirmed) {
      if (!confirmed)
        return;

      Minigames.SetValue("cultureScore", score);
      Minigames.ResumeGame();
    }

    /// <summary>
    /// Builds questions in three steps: selection, an optional shuffle and an optional count limit.
    /// With OnePerTag, every untagged question is kept and each tag adds one random question that
    /// hasn't already been chosen. Without OnePerTag, every question is kept in the order given. A
    /// CountLimit of zero, or one that isn't below the list size, keeps them all.
    /// </summary>
    private void FetchQuestionsFromQuiz() {
      var originalQuestions = new List<GeoQuestionData>();

      // Select the question per tag
      if (QuizData.OnePerTag) {
        // Maps each tag to all the questions carrying it, so a question with several tags appears
        // in several lists.
        var questionsByTags = new Dictionary<string, List<GeoQuestionData>>();

        foreach (GeoQuestionData question in QuizData.Questions) {
          List<string> tags = question.GetTags();

          if (tags.Count == 0) {
            // No tag => always add to the list
            originalQuestions.Add(question);
          } else {
            // One random question per tag
            foreach (string tag in tags) {
              List<GeoQuestionData> lq;
              if (!questionsByTags.TryGetValue(tag, out lq)) {
                lq = new List<GeoQuestionData>();
                questionsByTags.Add(tag, lq);
              }
              lq.Add(question);
            }
          }
        }

        foreach (KeyValuePair<string, List<GeoQuestionData>> pair in questionsByTags) {
          // Except removes questions already chosen, whether untagged or picked for an earlier
          // tag, so a question with several tags is picked at most once. Example: with tags A {q1,
          // q2} and B {q2, q3}, if A is handled first and picks q2, B can only pick q3. A tag
          // whose questions have all been taken adds nothing.
          List<GeoQuestionData> lq = pair.Value.Except(originalQuestions).ToList();
          if (lq.Count > 0)
            originalQuestions.Add(lq[Random.Range(0, lq.Count)]);
        }
      }
      // Take the original order without tags
      else {
        originalQuestions.AddRange(QuizData.Questions);
      }

      // Random shuffle the questions
      if (QuizData.Shuffle) {
        originalQuestions.Shuffle();
      }

      // Only take some of the questions
      if (QuizData.CountLimit > 0 && QuizData.CountLimit < originalQuestions.Count) {
        // Take keeps the first CountLimit questions, so after a shuffle the subset is random.
        originalQuestions = originalQuestions.Take(QuizData.CountLimit).ToList();
      }

      // Appends rather than replaces; the only call is the one in Start.
      questions.AddRange(originalQuestions);
    }

    /// <summary>
    /// Advances the index before updating the counter and choosing the next state. Once the index
    /// reaches questions.Count the game goes to Scores instead of Play.
    /// </summary>
    private void OnContinueButtonTap() {
      Markers.Clear();

      questionCounter += 1;
      UpdateCounter();
      ChangeState(questionCounter >= questions.Count ? GameState.Scores : GameState.Play);
    }

    /// <summary>
    /// Destroys the GUI tree built in Start and removes the tap handler added there, so no tap
    /// reaches this destroyed object.
    /// </summary>
    [UsedImplicitly]
    private void OnDestroy() {
      if (root != null) {
        Destroy(root.gameObject);
      }

      if (InputManager.InstanceWithoutCreate != null) {
        InputManager.InstanceWithoutCreate.GameObjectTap -= OnGameObjectTap;
      }
    }

    /// <summary>
    /// Ignored while the image is enlarged. On the Scores screen it exits at once through
    /// ExitConfirmation(true); in any other state it asks first and passes ExitConfirmation as the
    /// answer callback.
    /// </summary>
    private void OnExitButtonTap() {
      if (currentState == GameState.Image) {
        return;
      }

      if (currentState == GameState.Scores) {
        ExitConfirmation(true);
      } else {
        root.CreateMessageBox(MonoSingleton<Global>.Instance.GuiSpriteSheet,
          MonoSingleton<Global>.Instance.FontNormal, "Are you sure you want to give up and exit the minigame?",
          ExitConfirmation, -3f, "YES", "NO");
      }
    }

    /// <summary>
    /// Receives every tap reported by InputManager. In Title, a tap on empty space or on a non-GUI
    /// object starts the game, or goes straight to Scores when there are no questions. Taps on GUI
    /// objects are skipped there, so pressing a button doesn't also start the round. In Play, only
    /// a tap whose collider is EarthCollider counts as an answer; every other state ignores taps
    /// here.
    /// </summary>
    private void OnGameObjectTap(GameObject obj, RaycastHit hitInfo) {
      if (currentState == GameState.Title) {
        // A GUI object was tapped
        if (obj != null && obj.GetComponent(typeof (GuiObject)) != null) {
          return;
        }

        if (questions.Count > 0) {
          ChangeState(GameState.Play);
        } else {
          ChangeState(GameState.Scores);
        }
      } else if (currentState == GameState.Play && obj != null && obj.collider == EarthCollider) {
        Markers.Clear();
        EvaluateAnswer(hitInfo);
        ChangeState(GameState.Feedback);
      }
    }

    /// <summary>
    /// Toggles the hint image between its small and large boxes; a tap in any other state does
    /// nothing.
    /// </summary>
    private void OnImageTap() {
      if (currentState == GameState.Play) {
        ChangeState(GameState.Image);
      }
      else if (currentState == GameState.Image) {
        ChangeState(GameState.Play);
      }
    }

    /// <summary>
    /// Clears the previous question's text, image, message and continue button, then fills in the
    /// question at index if it is in range; an out-of-range index leaves the display empty. The
    /// image is shown only when the question has a texture.
    /// </summary>
    private void ShowQuestion(int index) {
      infoMessage.Text = string.Empty;

      questionImage.Visible = false;

      questionText.Text = string.Empty;

      continueButton.Visible = false;

      // Runs on every question change, so assets that nothing references any more are released.
      Resources.UnloadUnusedAssets();

      if (index >= 0 && index < questions.Count) {
        if (questions[index].Texture != null) {
          questionImage.SetTexture(questions[index].Texture, false);
          questionImage.Visible = true;
        }
        questionText.Text = questions[index].Text;
      }
    }

    /// <summary>
    /// Builds the whole GUI, loads the questions, subscribes to taps and opens the instruction box,
    /// then enters Title. Questions must be fetched before UpdateCounter and ChangeState, because
    /// the counter text and the first tap in Title both read questions.Count.
    /// </summary>
    [UsedImplicitly]
    private void Start() {
      root = MonoSingleton<Global>.Instance.Gui.Window.CreateContainer();
      root.name = "MainInterface";
      root.Z = 1f;

      // Load the Geo SpriteSheet (i.e. the graphical content of the 2D interface)
      geoSheet = SpriteSheet.Load(GeoGuiTexture, GeoGuiData.text);

      // Full-screen size in absolute units, used below to lay out the question text directly in
      // those units.
      Vector2 screenSize = root.RelativeToAbsolute(new Vector2(1f, 1f));

      // Create the Question Image
      questionImage = root.CreateSprite(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "white");
      // Both boxes best-fit a 600 by 400 shape inside a region padded by 50. The small box's
      // region spans x 0 to 0.3 and y 0.06 to 0.35 of the screen, and the large box's region is
      // the whole screen.
      smallImageBounds =
        BoundsHelper.Fit(
          BoundsHelper.Padding(questionImage.RelativeToAbsolute(Rect.MinMaxRect(0f, 0.06f, 0.3f, 0.35f)), 50f),
          new Vector2(600f, 400f), FitType.BestFit, 1f);
      largeImageBounds =
        BoundsHelper.Fit(
          BoundsHelper.Padding(questionImage.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), 50f),
          new Vector2(600f, 400f), FitType.BestFit, 1f);
      questionImage.Bounds = smallImageBounds;
      questionImage.Visible = false;
      questionImage.Z = -1f;
      questionImage.TouchTap += OnImageTap;

      // Continue button
      continueButton = root.CreateSprite(true, geoSheet, "btn_Continue");
      continueButton.Bounds = BoundsHelper.Fit(
        BoundsHelper.Padding(continueButton.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), 50f),
        continueButton.OriginalSize,
        FitType.BottomLeft, 2f);
      continueButton.TouchTap += OnContinueButtonTap;
      continueButton.Visible = false;
      continueButton.Localizable = true;

      // Give up button
      exitButton = root.CreateSprite(true, geoSheet, "btn_Exit");
      exitButton.name = "ExitButton";
      exitButton.Bounds = BoundsHelper.Fit(
        BoundsHelper.Padding(exitButton.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), 50f),
        exitButton.OriginalSize,
        FitType.BottomRight, 2f);
      exitButton.TouchTap += OnExitButtonTap;
      exitButton.Localizable = true;

      // Question text label
      questionText = root.CreateLabel(false, MonoSingleton<Global>.Instance.FontNormal);
      // Spans x from a quarter of the screen height to the right edge, and y from 0 to a quarter
      // of the height. The font is then sized to about a third of the label's height.
      questionText.Bounds = BoundsHelper.Padding(
        Rect.MinMaxRect(screenSize.y*0.25f, 0f, screenSize.x, screenSize.y*0.25f),
        10f);
      questionText.FontSize = questionText.Height/3.1f;
      questionText.HorizontalAlignment = HorizontalAlignment.Center;
      questionText.VerticalAlignment = VerticalAlignment.Middle;
      questionText.WordWrap = true;

      // Question counter text label
      questionCounterText = root.CreateLabel(false, MonoSingleton<Global>.Instance.FontNormal);
      questionCounterText.Bounds =
        BoundsHelper.Padding(questionCounterText.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 0.8f, 1f)), 15f);
      questionCounterText.FontSize = questionCounterText.Height/15f;
      questionCounterText.HorizontalAlignment = HorizontalAlignment.Right;
      questionCounterText.VerticalAlignment = VerticalAlignment.Top;
      questionCounterText.Color = TitleColor;
      questionCounterText.Text = "0/0";
      questionCounterText.Visible = false;

      // Info message label
      infoMessage = root.CreateLabel(false, MonoSingleton<Global>.Instance.FontNormal);
      infoMessage.Bounds =
        BoundsHelper.Padding(infoMessage.RelativeToAbsolute(Rect.MinMaxRect(0f, 0f, 1f, 1f)), 100f);
      infoMessage.FontSize = infoMessage.Height*0.15f;
      infoMessage.HorizontalAlignment = HorizontalAlignment.Center;
      infoMessage.VerticalAlignment = VerticalAlignment.Middle;
      infoMessage.WordWrap = true;
      infoMessage.Color = TitleColor;

      // Fetch questions from the GeoQuiz data
      score = 0;
      questionCounter = 0;

      FetchQuestionsFromQuiz();

      // Removed again in OnDestroy.
      InputManager.Instance.GameObjectTap += OnGameObjectTap;
      Markers.Clear();

      SpriteSheet instructionSheet = SpriteSheet.Load(GeoquizGuiInstruction, GeoquizGuiInstructionData.text);

      var instructions = new[] {"helpimage1", "helpimage2", "helpimage3"};
      var instructionTexts = new[] {
  "You have to guess the location which the hint image belongs to.",
  "You can tap on the hint image on the top-left side of the screen to enlarge, tap again to reset.",
  "Drag the globe around and tap on the location you think is the correct one."
};

      Pause = MinigamePauseOverlay.Create(root);
      Pause.Container.Z = -40f;

      Hud = MinigameHudOverlay.Create(root);
      Hud.Container.Z = -20f;
      // The HUD starts hidden while the instruction box opened below is up; the box's callback
      // passes a bool that becomes Hud.Visible.
      Hud.Visible = false;

      Hud.OnPauseButtonOnTouchRelease = () => {
                                          Pause.Open();
                                        };
      // The info button hides the HUD and opens a new instruction box with the same sheet and
      // texts, replacing the stored reference.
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

      UpdateCounter();
      ChangeState(GameState.Title);

      // Get rid of the unused resources
      Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Shows the question number one-based: index 0 of 5 questions reads "1/5".
    /// </summary>
    private void UpdateCounter() {
      questionCounterText.Text = (questionCounter + 1).ToString() + "/" + questions.Count;
    }
  }
}
