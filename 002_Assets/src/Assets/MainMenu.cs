/*
 * Builds the title screen in its constructor: a row of four share buttons with a label, the logo,
 * and the start and minigames buttons. Share buttons open external share pages through
 * Application.OpenURL; the other two raise the Scenario and Minigames events through
 * SystemHelper.Run. The constructor records start and end positions for the share row and both
 * main buttons, and Animate or AnimateInitial move and fade the elements between them for a given
 * progress. Layout order matters because the label is placed from the share buttons' bounds and
 * the logo from the label's.
 */
using System;
using UnityEngine;

/// <summary>
///     Draws the menu, handles all logic.
///     That means raising the Scenario and Minigames events when requested
///     and opening the social sharing links.
/// </summary>
public class MainMenu
{
    private readonly GuiContainer root;
    private GuiSprite logo;
    /// <summary>
    /// The End values are the resting layout positions and the Start values are where the lerps
    /// begin.
    /// </summary>
    private float miniHorizontalEnd;
    private float miniHorizontalStart;
    private GuiButton minigames;
    private float playHorizontalEnd;
    private float playHorizontalStart;
    private GuiSprite shareLabel;
    private GuiContainer social;
    private float socialVerticalEnd;
    private float socialVerticalStart;
    private GuiButton startGame;

    public MainMenu(GuiContainer parent)
    {
        root = parent.CreateContainer();
        root.name = "MainMenu";

        social = root.CreateContainer();
        // Four adjacent columns 0.0625 wide from 0.375 span 0.375 to 0.625, the same width given
        // to the label and logo.
        var btnTwitter = social.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "btnTwitter",
            "btnTwitterHit");
        btnTwitter.Bounds = BoundsHelper.Fit(btnTwitter.RelativeToAbsolute(new Rect(0.375f, 0f, 0.0625f, 0.98f)),
            btnTwitter.OriginalSize, FitType.FitWidthBottom);
        var btnFacebook = social.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "btnFacebook",
            "btnFacebookHit");
        btnFacebook.Bounds = BoundsHelper.Fit(btnFacebook.RelativeToAbsolute(new Rect(0.4375f, 0f, 0.0625f, 0.98f)),
            btnFacebook.OriginalSize, FitType.FitWidthBottom);
        var btnGoogle = social.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "btnGoogle+",
            "btnGoogle+Hit");
        btnGoogle.Bounds = BoundsHelper.Fit(btnGoogle.RelativeToAbsolute(new Rect(0.5f, 0f, 0.0625f, 0.98f)),
            btnGoogle.OriginalSize, FitType.FitWidthBottom);
        var btnLinkedin = social.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "btnLinkedin",
            "btnLinkedinHit");
        btnLinkedin.Bounds = BoundsHelper.Fit(btnLinkedin.RelativeToAbsolute(new Rect(0.5625f, 0f, 0.0625f, 0.98f)),
            btnLinkedin.OriginalSize, FitType.FitWidthBottom);

        btnTwitter.TouchTap += () =>
            Application.OpenURL(
                "https://twitter.com/home?status=The%20Globall%20Manager%20game%20makes%20you%20learn%20business%20and%20language%20skills!%20(iOS/Android/Desktop/Web)%20%23seriousgames%20%23gbl%20http://game-project.example/");
        btnFacebook.TouchTap += () =>
            Application.OpenURL(
                "https://www.facebook.com/sharer/sharer.php?u=https://www.facebook.com/pages/Example-Project/000000000000000");
        btnGoogle.TouchTap += () =>
            Application.OpenURL("https://plus.google.com/share?url=http://game-project.example/");
        btnLinkedin.TouchTap += () =>
            Application.OpenURL(
                "https://www.linkedin.com/shareArticle?mini=true&url=http://game-project.example&title=Globall%20Manager%20Serious%20Game&summary=The%20Globall%20Manager%20game%20makes%20you%20learn%20business%20and%20language%20skills!%20(iOS/Android/Desktop/Web)&source=");

        // The row starts two button heights away from its laid-out Y and slides back to it as
        // progress rises.
        socialVerticalStart = social.Y + btnLinkedin.Height*2;
        socialVerticalEnd = social.Y;

        shareLabel = root.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "titleShare");
        // The region stops 0.02 short of the buttons' relative y and FitWidthBottom puts the label
        // against that end, so it sits just clear of the row; it reads btnTwitter's bounds and
        // must follow their assignment.
        shareLabel.Bounds = BoundsHelper.Fit(shareLabel.RelativeToAbsolute(
            Rect.MinMaxRect(0.375f, 0f, 0.625f, (btnTwitter.RelativeBounds.y - 0.02f))),
            shareLabel.OriginalSize, FitType.FitWidthBottom);
        shareLabel.Localizable = true;

        logo = root.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "logo");
        // Spans 0.18 to 0.08 short of the label's relative y, so the label must be placed first.
        logo.Bounds = BoundsHelper.Fit(
            logo.RelativeToAbsolute(Rect.MinMaxRect(0.375f, 0.18f, 0.625f, (shareLabel.RelativeBounds.y- 0.08f))),
            logo.OriginalSize, FitType.BestFit);
        logo.Z = -0.1f;


        startGame = root.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "btnStartGame",
            "btnStartGameHit");
        startGame.Bounds = BoundsHelper.Fit(startGame.RelativeToAbsolute(Rect.MinMaxRect(0.0500f, 0.0f, 0.5f, 1f)),
            startGame.OriginalSize, FitType.FitWidthMiddle);
        startGame.Localizable = true;
        startGame.TouchTap += () => SystemHelper.Run(Scenario);
        // The start position is one button width further along X than the resting one.
        playHorizontalEnd = startGame.X;
        playHorizontalStart = startGame.X + startGame.Width;

        minigames = root.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "btnMinigames",
            "btnMinigamesHit");
        minigames.name = "Minigames";
        minigames.Bounds = BoundsHelper.Fit(minigames.RelativeToAbsolute(Rect.MinMaxRect(0.5f, 0.0f, 0.95f, 1f)),
            minigames.OriginalSize, FitType.FitWidthMiddle);
        minigames.Localizable = true;
        miniHorizontalEnd = minigames.X;
        // Offset by one width the opposite way, so the two buttons start displaced toward each
        // other and slide apart to rest.
        miniHorizontalStart = minigames.X - minigames.Width;
        minigames.TouchTap += () => SystemHelper.Run(Minigames);

        // Overrides the fitted Y so both buttons share one height, a sixth of the logo's height
        // past the logo's Y.
        startGame.Y = (logo.Y + logo.Height/6);
        minigames.Y = (logo.Y + logo.Height / 6);

        // With automatic updating off, the clip bounds set here stay at the resting area while
        // Animate shifts X.
        startGame.AutoUpdateClipBounds = false;
        minigames.AutoUpdateClipBounds = false;
        startGame.ClipToBounds = true;
        minigames.ClipToBounds = true;

        // Applies progress 0 so the menu starts at the first frame of its opening animation.
        AnimateInitial(0f);
    }

    public bool Visible
    {
        get { return root.Visible; }
        set { root.Visible = value; }
    }

    public event Action Minigames;
    public event Action Scenario;

    /// <summary>
    ///     Animate the MainMenu from 0 to 1
    /// </summary>
    /// <param name="progress"></param>
    public void Animate(float progress)
    {
        // The logo and share row use Phase(progress, 1, 2) and the buttons and label
        // Phase(progress, 2, 2), so the two groups move over separate parts of the range.
        progress = Mathf.Clamp(progress, 0, 1);
        social.Y = Mathf.Lerp(socialVerticalStart, socialVerticalEnd, Interpolator.Phase(progress, 1, 2));
        startGame.X = Mathf.Lerp(playHorizontalStart, playHorizontalEnd, Interpolator.Phase(progress, 2, 2));
        minigames.X = Mathf.Lerp(miniHorizontalStart, miniHorizontalEnd, Interpolator.Phase(progress, 2, 2));
        // The sixth power keeps the buttons faint until late: phase 0.5 gives alpha 0.015625,
        // while 0.9 gives about 0.53.
        startGame.Alpha = Mathf.Lerp(0, 1, (float) Math.Pow(Interpolator.Phase(progress, 2, 2), 6));
        minigames.Alpha = Mathf.Lerp(0, 1, (float)Math.Pow(Interpolator.Phase(progress, 2, 2), 6));
        shareLabel.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 2, 2));
        logo.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 1, 2));
    }

    public void AnimateInitial(float progress)
    {
        progress = Mathf.Clamp(progress, 0, 1);
        // Progress is split by four here: logo first, share row third, buttons and label fourth;
        // no element uses phase 2.
        logo.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 1, 4));
        social.Y = Mathf.Lerp(socialVerticalStart, socialVerticalEnd, Interpolator.Phase(progress, 3, 4));
        startGame.X = Mathf.Lerp(playHorizontalStart, playHorizontalEnd, Interpolator.Phase(progress, 4, 4));
        startGame.Alpha = Mathf.Lerp(0, 1, (float)Math.Pow(Interpolator.Phase(progress, 4, 4), 6));
        minigames.X = Mathf.Lerp(miniHorizontalStart, miniHorizontalEnd, Interpolator.Phase(progress, 4, 4));
        minigames.Alpha = Mathf.Lerp(0, 1, (float)Math.Pow(Interpolator.Phase(progress, 4, 4), 6));
        shareLabel.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 4, 4));
    }
}
