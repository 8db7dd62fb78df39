/*
 * Builds the top bar, made of three bar pieces across the top tenth, the game title, and back,
 * info and settings buttons. Taps are forwarded as the Back, Credits and Settings events. Animate
 * moves the bar and fades in the title, while AnimateBack, AnimateSettingsButton and
 * AnimateInfoButton each fade a single button. The constructor leaves the bar at its start
 * position, with the back button and title transparent and the settings button opaque.
 */
using System;
using UnityEngine;

public class TopMenu
{
    private readonly GuiContainer root;
    private GuiButton backButton;
    private GuiSprite gameTitle;
    private float rootVerticalEnd;
    private float rootVerticalStart;
    private GuiButton settingsButton;
    private GuiButton infoButton;

    public TopMenu(GuiContainer parent)
    {
        root = parent.CreateContainer();
        root.name = "TopMenu";

        // A 2-pixel gap, converted to absolute units, separates the bar pieces.
        float padding = root.PixelToAbsolute(2);
        GuiSprite titleBar1 = root.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "barraTopo");
        // The left piece covers 0 to 0.15 of the width, the middle 0.15 to 0.85 and the right 0.85
        // to 1.
        titleBar1.Bounds = BoundsHelper.Padding(titleBar1.RelativeToAbsolute(new Rect(0.0f, 0, 0.15f, 0.1f)), 0, padding, 0, 0);

        GuiSprite titleBar2 = root.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "barraTopo");
        titleBar2.Bounds = BoundsHelper.Padding(titleBar2.RelativeToAbsolute(Rect.MinMaxRect(0.15f, 0, 0.85f, 0.1f)), padding, 0);
        // The start position is offset by two bar heights from the resting Y, so at progress 0 the
        // bar sits away from its place.
        rootVerticalStart = root.Y - titleBar2.Height*2;
        rootVerticalEnd = root.Y;

        GuiSprite titleBar3 = root.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "barraTopo");
        titleBar3.Bounds = BoundsHelper.Padding(titleBar3.RelativeToAbsolute(new Rect(0.85f, 0, 0.15f, 0.1f)), padding, 0, 0, 0);

        gameTitle = root.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "gameTitle");
        // Fits the title across the middle bar's width, between 3.5% and 6.5% of the height.
        gameTitle.Bounds = BoundsHelper.Fit(gameTitle.RelativeToAbsolute(Rect.MinMaxRect(titleBar2.RelativeBounds.x, 0.035f, titleBar2.RelativeBounds.xMax, 0.065f)), gameTitle.OriginalSize);
        gameTitle.Localizable = true;

        settingsButton = root.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "iconSettings", "iconSettingsHit");
        // Settings takes the right half of the right bar piece, and info takes the left half.
        settingsButton.Bounds = BoundsHelper.Fit(settingsButton.RelativeToAbsolute(Rect.MinMaxRect((titleBar3.RelativeBounds.x + titleBar3.RelativeBounds.xMax) / 2, 0.025f, titleBar3.RelativeBounds.xMax, 0.075f)), settingsButton.OriginalSize, FitType.FitHeightCenter);
        settingsButton.Z = -0.1f;
        settingsButton.TouchTap += () => SystemHelper.Run(Settings);

        infoButton = root.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "iconInfo", "iconInfoHit");
        infoButton.Bounds = BoundsHelper.Fit(infoButton.RelativeToAbsolute(Rect.MinMaxRect(titleBar3.RelativeBounds.x, 0.025f, (titleBar3.RelativeBounds.x + titleBar3.RelativeBounds.xMax) / 2, 0.075f)), infoButton.OriginalSize, FitType.FitHeightCenter);
        infoButton.Z = -0.1f;
        infoButton.TouchTap += () => SystemHelper.Run(Credits);

        backButton = root.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "btnBack", "btnBackHit");
        backButton.Bounds = BoundsHelper.Fit(backButton.RelativeToAbsolute(Rect.MinMaxRect(titleBar1.RelativeBounds.x, 0.025f, titleBar1.RelativeBounds.xMax, 0.075f)), backButton.OriginalSize, FitType.FitHeightCenter);
        backButton.Z = -0.1f;
        backButton.Localizable = true;
        backButton.TouchTap += () => SystemHelper.Run(Back);

        // Sets the initial state: bar at its start with the title hidden, back button transparent
        // and settings button fully visible.
        Animate(0);
        AnimateBack(0);
        AnimateSettingsButton(1);
    }

    public event Action Back;

    public event Action Credits;

    public event Action Settings;

    public bool Visible
    {
        get { return root.Visible; }
        set { root.Visible = value; }
    }

    public void Animate(float progress)
    {
        progress = Mathf.Clamp(progress, 0, 1);
        // Position and title alpha come from the same clamped progress, each passed through
        // Interpolator.Phase with different arguments.
        root.Y = Mathf.Lerp(rootVerticalStart, rootVerticalEnd, Interpolator.Phase(progress, 2, 3));
        gameTitle.Alpha = Mathf.Lerp(0, 1, Interpolator.Phase(progress, 3, 3));
    }

    public void AnimateBack(float progress)
    {
        progress = Mathf.Clamp(progress, 0, 1);
        // Fades linearly, with 0.5 giving half alpha.
        backButton.Alpha = Mathf.Lerp(0, 1, progress);
    }

    public void AnimateSettingsButton(float progress)
    {
        progress = Mathf.Clamp(progress, 0, 1);
        settingsButton.Alpha = Mathf.Lerp(0, 1, progress);
    }

    public void AnimateInfoButton(float progress)
    {
        progress = Mathf.Clamp(progress, 0, 1);
        infoButton.Alpha = Mathf.Lerp(0, 1, progress);
    }
}
