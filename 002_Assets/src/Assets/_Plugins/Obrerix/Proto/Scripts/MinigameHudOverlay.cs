/*
 * Builds the minigame's top bar: four bar segments spanning 0 to 0.3, 0.3 to about 0.7, about 0.7
 * to 0.85 and 0.85 to 1 of the width, separated by one-pixel gaps, a shadow strip under them, and
 * pause and info buttons inside the rightmost segment. The two public actions are added to the
 * buttons' tap events inside Start, which adds whatever delegate each field holds at that moment,
 * so they must be assigned before Start runs; a later assignment does not reach the buttons.
 */
using System;
using UnityEngine;

namespace Obrerix.Proto
{
    internal class MinigameHudOverlay : Overlay
    {
        /// <summary>
        /// Read once in Start, when it is added to the pause button's tap event.
        /// </summary>
        public Action OnPauseButtonOnTouchRelease;
        public Action OnInfoButtonOnTouchRelease;

        /// <summary>
        /// Write-only; shows or hides the whole HUD container.
        /// </summary>
        public bool Visible 
        {
            set
            {
                Container.Visible = value;
            }
        }

        public static MinigameHudOverlay Create(GuiContainer parent)
        {
            return Create<MinigameHudOverlay>(parent, "MinigameHud");
        }

        public void Start()
        {
            // One screen pixel in absolute units, used as the gap between segments.
            var pixel = Container.PixelToAbsolute(1);

            // Top left button
            var topLeftButton = Container.CreateButton(true, Global.Instance.GuiSpriteSheet, "barraTopo", "fundobtnTopo");
            topLeftButton.Bounds = BoundsHelper.Padding(topLeftButton.RelativeToAbsolute(new Rect(0, 0, 0.3f, 0.1f)), 0, pixel, 0, 0);
     
            var topCenter = Container.CreateSprite(false, Global.Instance.GuiSpriteSheet, "barraTopo");
            topCenter.Bounds = BoundsHelper.Padding(topCenter.RelativeToAbsolute(Rect.MinMaxRect(0.3f, 0, 0.70000005f, 0.1f)), pixel, 0);
     
            // Top right button
            var topRightButton = Container.CreateSprite(false, Global.Instance.GuiSpriteSheet, "barraTopo");
            topRightButton.Bounds = BoundsHelper.Padding(topRightButton.RelativeToAbsolute(new Rect(0.85f, 0, 0.15f, 0.1f)), pixel, 0, 0, 0);
     
            var topRight2Button = Container.CreateSprite(false, Global.Instance.GuiSpriteSheet, "barraTopo");
            topRight2Button.Bounds = BoundsHelper.Padding(topRight2Button.RelativeToAbsolute(new Rect(0.70000005f, 0, 0.15f, 0.1f)), pixel, 0);

            // The shadow starts at x = 0 right under the bar and is stretched to the container's
            // full width.
            var topBetweenSprite = Container.CreateSprite(false, Global.Instance.GuiSpriteSheet, "sombraBarraTopo");
            topBetweenSprite.X = 0;
            topBetweenSprite.Y = topRightButton.Bounds.yMax;
            topBetweenSprite.Width = topBetweenSprite.RelativeToAbsolute(new Vector2(1, 0)).x;

            var pauseButton = Container.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnPause", "btnPauseHit");
            // Pause button is fitted into the right half of the rightmost segment, between 0.025
            // and 0.075 vertically.
            pauseButton.Bounds = BoundsHelper.Fit(pauseButton.RelativeToAbsolute(Rect.MinMaxRect((topRightButton.RelativeBounds.x + topRightButton.RelativeBounds.xMax) / 2.0f, 0.025f, topRightButton.RelativeBounds.xMax, 0.075f)), pauseButton.OriginalSize, FitType.FitHeightCenter);
            pauseButton.Z = -0.1f;
            pauseButton.TouchTap += OnPauseButtonOnTouchRelease;

            var infoButton = Container.CreateButton(true, Global.Instance.GuiSpriteSheet, "iconInfo", "iconInfoHit");
            // Info button takes the left half of the same segment at the same height.
            infoButton.Bounds = BoundsHelper.Fit(infoButton.RelativeToAbsolute(Rect.MinMaxRect(topRightButton.RelativeBounds.x, 0.025f, (topRightButton.RelativeBounds.x + topRightButton.RelativeBounds.xMax) / 2.0f, 0.075f)), infoButton.OriginalSize, FitType.FitHeightCenter);
            infoButton.Z = -0.1f;
            // Info button is drawn at 30 percent opacity.
            infoButton.Color = new Color(1, 1, 1, 0.3f);
            infoButton.TouchTap += OnInfoButtonOnTouchRelease;
        }
    }
}
