/*
 * Shows one framed thumbnail per minigame in a horizontal strip that the user swipes or pages
 * through, with a page counter. The constructor lays the frames out at a fixed spacing and routes
 * each frame tap, with its index, to MinigameTap, which raises ChooseMinigame only when the
 * scroller has stopped. The owner must call Update every frame to drive the SwipeController, shift
 * the strip, update the counter and dim frames away from the current one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Builds & manages the minigames selection menu.
/// </summary>
public class MinigamesMenu
{
    private readonly GuiCounter counter;
    private readonly GuiContainer frames;
    private readonly List<MinigameFrame> frameList = new List<MinigameFrame>();
    private readonly GuiContainer root;
    private readonly float rootVerticalEnd;
    private readonly float rootVerticalStart;
    private readonly SwipeController scroller;
    private float gap;
    /// <summary>
    /// Copied into scroller.enabled on each Update, so a change takes effect from the next frame.
    /// </summary>
    public bool draggable;

    public MinigamesMenu(GuiContainer parent, List<MinigameInfo> minigames)
    {
        root = parent.CreateContainer();
        root.name = "MinigamesMenu";
        root.RelativeBounds = new Rect(0, 1, 0, 0);

        rootVerticalStart = root.Y;
        rootVerticalEnd = 0;

        frames = root.CreateContainer();
        frames.name = "MinigamesFrames";
        var frameInternalSize = frames.RelativeToAbsolute(new Vector2(0, 0.65f));
        // Frames are 4:3: if 0.65 of the height converts to 600 units, the width becomes 800.
        frameInternalSize.x = frameInternalSize.y*4/3;

        var firstFrameRect = BoundsHelper.Translate(
            BoundsHelper.Fit(frames.RelativeToAbsolute(new Rect(0, 0, 1, 1)), new Vector2(frameInternalSize.x, frameInternalSize.y), FitType.MiddleCenter, 1f),
            frames.RelativeToAbsolute(new Vector2(0, 0.05f)));
        // Spacing is the frame width plus 5%: an 800-wide frame gives 840, and frame i is offset
        // by i times 840.
        gap = firstFrameRect.width*1.05f;

        for (var i = 0; i < minigames.Count; i++)
        {
            var minigameFrame = new MinigameFrame(frames, i, firstFrameRect, gap, minigames[i].ThumbImage, minigames[i].Name, 0);
            // A per-iteration copy is needed because the lambda would otherwise capture the single
            // loop variable and every frame would report minigames.Count.
            var currentIndex = i;
            minigameFrame.TouchTap += () => MinigameTap(currentIndex);
            frameList.Add(minigameFrame);
        }

        counter = root.CreateCounter(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "pageInactive", "pageActive", 15);
        counter.Count = minigames.Count;
        var counterPosition = counter.RelativeToAbsolute(new Vector2(0.5f, 0.925f));
        counter.X = counterPosition.x;
        counter.Y = counterPosition.y;
        counter.ButtonClicked += CounterNavigateTo;

        scroller = new SwipeController(MonoSingleton<InputManager>.Instance, true);
        scroller.itemCount = minigames.Count;
        scroller.invertDirection = true;
        // One scroller item equals one frame step, so scroller values read as frame indices.
        scroller.itemWidth = gap;
    }

    public bool Visible
    {
        get { return root.Visible; }
        set { root.Visible = value; }
    }

    public event Action<int> ChooseMinigame;

    public void Animate(float progress)
    {
        progress = Mathf.Clamp(progress, 0, 1);
        root.Y = Mathf.Lerp(rootVerticalStart, rootVerticalEnd, progress);
    }

    public void ResetPosition()
    {
        scroller.SetCurrentAndTarget(0, 0);
    }

    public void Update()
    {
        // While hidden, the scroller is not advanced and the strip keeps its last position.
        if (!Visible) return;

        scroller.enabled = draggable;
        scroller.Update();
        // A value of 1.5 with gap 840 puts the strip at -1260, halfway between frames 1 and 2.
        frames.X = -scroller.currentValue*scroller.itemWidth;
        // Adding 0.5 before truncation rounds non-negative values to the nearest page: 1.49 gives
        // 1, 1.5 gives 2.
        counter.Current = (int) (scroller.currentValue + 0.5f);

        for (var i = 0; i < frameList.Count; i++)
        {
            // With page 2 current, frame 2 is opaque, frames 1 and 3 are at 0.3 and all others are
            // hidden.
            if (Mathf.Abs(i - counter.Current) > 1)
            {
                frameList[i].Alpha = 0;
            }
            else
            {
                frameList[i].Alpha = i == counter.Current ? 1 : 0.3f;
            }
        }
    }

    private void CounterNavigateTo(int index)
    {
        // The counter changes at once; Update then keeps it in step with the scroller as it moves
        // to the target.
        counter.Current = index;
        scroller.SetTarget(index);
    }

    public void OnDestroy()
    {
        // The owner must call this, since this class is not a component and gets no destroy
        // callback.
        scroller.Dispose();
    }

    private void MinigameTap(int currentIndex)
    {
        // Taps are ignored while the strip is moving, so releasing a swipe over a frame does not
        // pick it.
        if (!scroller.GetIsAtRest()) return;
        SystemHelper.Run(ChooseMinigame, currentIndex);
    }

    private class MinigameFrame
    {
        private readonly GuiSprite frame;
        private readonly GuiSprite shadow;
        private readonly GuiSprite thumbnail;
        private readonly string thumbnailPathBase;
        private float alpha;

        public MinigameFrame(GuiContainer scenarioFrameContainer, int i, Rect bounds, float gap, string thumbnailPath, string labelPath,
            float progressValue)
        {
            var frameContainer = scenarioFrameContainer.CreateContainer();
            frameContainer.name = "ScenarioFrame" + i;

            shadow = frameContainer.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "shadowActivePage");
            shadow.Bounds = BoundsHelper.Fit(Rect.MinMaxRect(bounds.x, bounds.yMax, bounds.xMax, 1f), shadow.OriginalSize,
                FitType.FitWidthTop);
            // Moves with its frame by i times gap and shifts vertically by minus its own height
            // over 2.75.
            shadow.Bounds = BoundsHelper.Translate(shadow.Bounds, i * gap, -shadow.Height / 2.75f);
            shadow.Z = 0.1f;
            shadow.name = "Shadow";

            frame = frameContainer.CreateSprite(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "baseSceneSelection");
            frame.Bounds = BoundsHelper.Translate(bounds, i*gap, 0);
            frame.name = "Frame";

            // A null path means no thumbnail and no per-language reload.
            thumbnailPathBase = thumbnailPath;
            if (thumbnailPath != null)
            {
                thumbnail = frameContainer.CreateSprite(false, Resources.Load<Texture2D>(thumbnailPath));
                thumbnail.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(frame.Bounds, 13), thumbnail.OriginalSize, FitType.Fill);
                thumbnail.Z = -0.05f;
                thumbnail.name = "Thumbnail";
                thumbnail.Localizable = true;
                thumbnail.OnLocalized += LocalizeThumbnail;
            }
        }

        public event Action TouchTap
        {
            add { frame.TouchTap += value; }
            remove { frame.TouchTap -= value; }
        }

        public float Alpha
        {
            get { return alpha; }
            set
            {
                alpha = value;
                shadow.Alpha = value;
                frame.Alpha = value;
                if (thumbnail != null)
                {
                    thumbnail.Alpha = value;
                }
            }
        }

        private void LocalizeThumbnail(string language)
        {
            if (thumbnailPathBase != null)
            {
                // Base path P with language L loads the texture at P_L.
                thumbnail.SetTexture(Resources.Load<Texture2D>(thumbnailPathBase + "_" + language));
            }
        }
    }
}
