/*
 * Shows the main game's pause overlay, tied to a GameManager given at creation. Start lays out a
 * background, a share row and the resume and exit buttons. Coroutines guarded by one animating
 * flag then animate these in and out. Closing hands interactivity back to the game manager once
 * the animation ends. Exiting aborts the running script, saves dynamic state if the script has
 * stopped, plays the exit motion and ends the game through Global.
 */
using System.Collections;
using Obrerix.Model;
using UnityEngine;

public class PauseOverlay : Overlay
{
    /// <summary>
    /// Length handed to Interpolator.Lerp for opening, closing and exiting.
    /// </summary>
    private const float Duration = 2f;
    /// <summary>
    /// Shared guard: while true, Open, Close and ExitGame ignore calls and the coroutines exit at
    /// once.
    /// </summary>
    private bool animating;
    private GuiSprite background;
    /// <summary>
    /// Slide range on X: each button moves from its start value to buttonsEnd, both set at the end
    /// of Start.
    /// </summary>
    private float resumeButtonStart;
    private float exitButtonStart;
    private float buttonsEnd;
    private GuiButton exitButton;
    private GuiButton resumeButton;
    private GuiSprite shareLabel;
    private GuiContainer social;
    /// <summary>
    /// Y range the share container moves through, derived in Start.
    /// </summary>
    private float socialVerticalEnd;
    private float socialVerticalStart;

    /// <summary>
    /// Set only by Initialize; AnimateOut and ExitGame dereference it, so the overlay must be built
    /// through Create.
    /// </summary>
    private GameManager GameManager { get; set; }

    public static PauseOverlay Create(GuiContainer parent, ScenarioModel scenario, GameManager manager)
    {
        // The manager is stored right after the container is made, before Start runs.
        var result = Create<PauseOverlay>(parent, "Pause");
        result.Initialize(manager);
        return result;
    }

    /// <summary>
    /// One progress value drives all parts: background alpha, the two button X positions, the share
    /// row Y and the label alpha. Mathf.Lerp clamps t, so any phase value outside 0..1 holds a
    /// property at an end.
    /// </summary>
    public void Animate(float progress, bool reverse = false)
    {
        background.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 1, 4));
        // Closing exchanges the buttons' 7 and 9 phase arguments, so the two buttons move with
        // swapped timings.
        if (reverse)
        {
            resumeButton.X = Mathf.Lerp(resumeButtonStart, buttonsEnd, Interpolator.Phase(progress, 9, 16, 8));
            exitButton.X = Mathf.Lerp(exitButtonStart, buttonsEnd, Interpolator.Phase(progress, 7, 16, 8));
        }
        else
        {
            resumeButton.X = Mathf.Lerp(resumeButtonStart, buttonsEnd, Interpolator.Phase(progress, 7, 16, 8));
            exitButton.X = Mathf.Lerp(exitButtonStart, buttonsEnd, Interpolator.Phase(progress, 9, 16, 8));
        }
        social.Y = Mathf.Lerp(socialVerticalStart, socialVerticalEnd, Interpolator.Phase(progress, 3, 4));
        shareLabel.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 4, 4));
    }

    /// <summary>
    /// Used only by the exit coroutine; it leaves background alpha unchanged, unlike Animate.
    /// </summary>
    public void AnimateExitHelp(float progress)
    {
        resumeButton.X = Mathf.Lerp(resumeButtonStart, buttonsEnd, Interpolator.Phase(progress, 9, 16, 8));
        exitButton.X = Mathf.Lerp(exitButtonStart, buttonsEnd, Interpolator.Phase(progress, 7, 16, 8));
        social.Y = Mathf.Lerp(socialVerticalStart, socialVerticalEnd, Interpolator.Phase(progress, 3, 4));
        shareLabel.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 4, 4));
    }

    public void Close()
    {
        if (animating)
        {
            return;
        }

        // Kept visible until AnimateOut has played; that coroutine hides the container at the end.
        Container.Visible = true;
        StartCoroutine(AnimateOut());
    }

    public void Open()
    {
        if (animating)
        {
            return;
        }

        // AnimateIn runs synchronously to its first yield, so the guard flag is set before Open
        // returns.
        Container.Visible = true;
        StartCoroutine(AnimateIn());
    }

    private IEnumerator AnimateExit()
    {
        if (animating)
        {
            yield break;
        }
        animating = true;
        IEnumerator firstInterpolator = Interpolator.Lerp(1f, 0f, Duration);
        while (firstInterpolator.MoveNext())
        {
            // Unboxes the non-generic Current; a non-float value would throw InvalidCastException.
            float progress = (float)firstInterpolator.Current;
            AnimateExitHelp(progress);
            // One step per frame.
            yield return null;
        }
        animating = false;
        // Ends the game after the exit motion, leaving the overlay shown.
        Global.Instance.EndGame(false);
    }

    private IEnumerator AnimateIn()
    {
        if (animating)
        {
            yield break;
        }
        animating = true;
        IEnumerator firstInterpolator = Interpolator.Lerp(0f, 1f, Duration);
        while (firstInterpolator.MoveNext())
        {
            float progress = (float)firstInterpolator.Current;
            Animate(progress);
            yield return null;
        }
        animating = false;
    }

    private IEnumerator AnimateOut()
    {
        if (animating)
        {
            yield break;
        }
        animating = true;
        IEnumerator firstInterpolator = Interpolator.Lerp( 1f, 0f, Duration);
        while (firstInterpolator.MoveNext())
        {
            float progress = (float)firstInterpolator.Current;
            Animate(progress, true);
            yield return null;
        }
        animating = false;
        // Interactivity returns only once the closing animation is done, not when Close is called.
        GameManager.IsInteractive = true;
        Container.Visible = false;
    }

    private void ExitGame()
    {
        if (animating)
        {
            return;
        }
        // Abort is requested first, and state is saved only if the script then reports it is not
        // running, so nothing is saved while a script still runs.
        GameManager.Script.Abort();
        if (!GameManager.Script.IsRunning)
        {
            GameManager.State.Dynamic.Save();
        }
        // Visible during the exit motion, which does not hide it afterwards.
        Container.Visible = true;
        StartCoroutine(AnimateExit());
    }

    private void ExitPause()
    {
        // Resume button handler; it closes with the reverse animation.
        Close();
    }

    private void Initialize(GameManager game)
    {
        GameManager = game;
    }

    /// <summary>
    /// Builds everything once, in dependency order: share row, then the label placed from the row,
    /// then the buttons placed from the label, then the slide ranges taken from the fitted resume
    /// button.
    /// </summary>
    private void Start()
    {
        background = Container.CreateSprite(true, Global.Instance.GuiSpriteSheet, "background");
        background.name = "ExitArea";
        background.RelativeBounds = Rect.MinMaxRect(0, 0, 1, 1);
        background.Z = 1.1f;

        social = Container.CreateContainer();
        GuiButton buttonTwitter = social.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnTwitter", "btnTwitterHit");
        // The four share buttons are 0.0625 wide at x 0.375, 0.4375, 0.5 and 0.5625, covering
        // 0.375 to 0.625; each is fitted to its sprite at the bottom.
        buttonTwitter.Bounds = buttonTwitter.RelativeToAbsolute(new Rect(0.3750f, 0, .0625f, 0.98f)).Fit(buttonTwitter.OriginalSize,
            FitType.FitWidthBottom);

        GuiButton buttonFacebook = social.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnFacebook", "btnFacebookHit");
        buttonFacebook.Bounds = buttonFacebook.RelativeToAbsolute(new Rect(0.4375f, 0, .0625f, 0.98f)).Fit(buttonFacebook.OriginalSize,
            FitType.FitWidthBottom);

        GuiButton buttonGoogle = social.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnGoogle+", "btnGoogle+Hit");
        buttonGoogle.Bounds = buttonGoogle.RelativeToAbsolute(new Rect(0.5f, 0, .0625f, 0.98f))
            .Fit(buttonGoogle.OriginalSize, FitType.FitWidthBottom);

        GuiButton buttonLinkedin = social.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnLinkedin", "btnLinkedinHit");
        buttonLinkedin.Bounds = buttonLinkedin.RelativeToAbsolute(new Rect(0.5625f, 0, .0625f, 0.98f))
            .Fit(buttonLinkedin.OriginalSize, FitType.FitWidthBottom);

        // Taps open fixed share URLs through Application.OpenURL.
        buttonTwitter.TouchTap +=
            () =>
                Application.OpenURL(
                    "https://twitter.com/home?status=The%20Globall%20Manager%20game%20makes%20you%20learn%20business%20and%20language%20skills!%20(iOS/Android/Desktop/Web)%20%23seriousgames%20%23gbl%20http://project.example/");
        buttonFacebook.TouchTap +=
            () =>
                Application.OpenURL(
                    "https://www.facebook.com/sharer/sharer.php?u=https://www.facebook.com/pages/Example-Project/100000000000000");
        buttonGoogle.TouchTap += () => Application.OpenURL("https://plus.google.com/share?url=http://project.example/");
        buttonLinkedin.TouchTap +=
            () =>
                Application.OpenURL(
                    "https://www.linkedin.com/shareArticle?mini=true&url=http://project.example&title=Globall%20Manager%20Serious%20Game&summary=The%20Globall%20Manager%20game%20makes%20you%20learn%20business%20and%20language%20skills!%20(iOS/Android/Desktop/Web)&source=");

        shareLabel = Container.CreateSprite(false, Global.Instance.GuiSpriteSheet, "titleShare");
        // Matches the share row's 0.375 to 0.625 span and stops 0.02 short of the first share
        // button's relative y.
        shareLabel.Bounds = shareLabel.RelativeToAbsolute(Rect.MinMaxRect(.375f, 0, .625f, buttonTwitter.RelativeBounds.y - .02f))
            .Fit(shareLabel.OriginalSize, FitType.FitWidthBottom);
        shareLabel.Localizable = true;

        // The row starts two button heights off its resting Y; a height of 30 at Y 0 gives a start
        // of 60.
        socialVerticalStart = social.Y + buttonLinkedin.Height * 2;
        socialVerticalEnd = social.Y;

        float buttonsVerticalMiddle = shareLabel.RelativeBounds.y;

        // Uses base sprite names with no language suffix and marks the buttons Localizable
        // instead.
        resumeButton = Container.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnResume", "btnResumeHit");
        resumeButton.Localizable = true;
        var gap = 70f;
        // Horizontal band 0.35 to 0.65, reaching vertically from 0 to the label's relative y.
        var rect = Rect.MinMaxRect(0.35f, 0, 0.65f, buttonsVerticalMiddle);
        resumeButton.Bounds = resumeButton.RelativeToAbsolute(rect).Fit(resumeButton.OriginalSize,
            FitType.FitWidthMiddle);
        // Moves resume by -(h+70)/2; exit moves by +(h+70)/2. With h = 50, that is -60 and +60, a
        // 120 spread between centres.
        resumeButton.Bounds = resumeButton.Bounds.Translate(0, -(resumeButton.Height + gap) / 2f);
        resumeButton.TouchTap += ExitPause;

        exitButton = Container.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnExitMainMenu", "btnExitMainMenuHit");
        exitButton.Bounds = exitButton.RelativeToAbsolute(rect)
            .Fit(exitButton.OriginalSize, FitType.FitWidthMiddle).Translate(0, (resumeButton.Height + gap) / 2f);
        exitButton.TouchTap += ExitGame;
        exitButton.Localizable = true;

        // Absolute x of relative point (1,0) on the label, added to buttonsEnd to get each
        // button's start.
        var labelOffset = shareLabel.RelativeToAbsolute(new Vector2(1, 0)).x;
        // The resume button's fitted X is the resting X for both buttons.
        buttonsEnd = resumeButton.X;
        resumeButtonStart = buttonsEnd + labelOffset;
        exitButtonStart = buttonsEnd + labelOffset;
        // Stays hidden until Open.
        Container.Visible = false;
    }
}
