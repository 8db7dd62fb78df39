/*
 * Builds a horizontally swipeable carousel of scenario frames with a page counter, and Animate
 * slides it into place. Frames sit side by side at a fixed gap inside one container. Update shifts
 * that container by the SwipeController's current value and keeps the counter and frame alphas in
 * step with it. Taps on a frame or its info button are forwarded as ChooseScenario or
 * ShowScenarioDescription with the frame's index, but only while the scroller is at rest. Update
 * must run every frame, and Dispose releases the scroller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScenarioMenu : IDisposable
{
    /// <summary>
    /// Copied into scroller.enabled on each Update, so setting this to false stops drags from
    /// moving the carousel.
    /// </summary>
    public bool draggable;
    private readonly List<ScenarioFrame> frameList = new List<ScenarioFrame>();
    private readonly GuiCounter counter;
    private readonly GuiContainer frames;
    private readonly GuiContainer root;
    private readonly float rootVerticalEnd;
    private readonly float rootVerticalStart;
    private readonly List<ScenarioInfo> scenarios;
    private readonly SwipeController scroller;
    private float gap;

    public ScenarioMenu(GuiContainer parent, List<ScenarioInfo> scenarios)
    {
        this.scenarios = scenarios;

        root = parent.CreateContainer();
        root.name = "ScenarioMenu";
        root.RelativeBounds = new Rect(0, 1, 0, 0);
        // The root's initial Y is the Animate(0) position, and Animate(1) moves it to Y 0.
        rootVerticalStart = root.Y;
        rootVerticalEnd = 0;

        frames = root.CreateContainer();
        frames.name = "ScenarioFrames";
        Vector2 size = frames.RelativeToAbsolute(new Vector2(0, 0.65f));
        // Frames are 65% of the container height with a 4:3 width; a height of 600 gives a width
        // of 800.
        size.x = size.y * 4/3;
        // The frame is centred in the container, then offset vertically by 5% of the container
        // height.
        Rect framePosition = BoundsHelper.Translate(BoundsHelper.Fit(frames.RelativeToAbsolute(new Rect(0, 0, 1, 1)), new Vector2(size.x, size.y), FitType.MiddleCenter), frames.RelativeToAbsolute(new Vector2(0, 0.05f)));
        // Frame origins are 5% of a frame width further apart than the frame itself. The same
        // value is the scroller's item width, so one scroller step equals one frame step.
        gap = framePosition.width * 1.05f;
        for(int i = 0; i < scenarios.Count; i++)
        {
            var frame = new ScenarioFrame(frames, i, framePosition, gap, scenarios[i].Thumbnail);
            // A for loop shares one variable across all iterations, so each lambda captures its
            // own copy of the index here.
            int currentIndex = i;
            frame.TouchTap += () => ScenarioTap(currentIndex);
            frame.ShowScenarioDescription += () => ShowInfoTap(currentIndex);
            frameList.Add(frame);
        }

        // Counter
        counter = root.CreateCounter(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "pageInactive", "pageActive", 15);
        counter.Count = scenarios.Count;
        // Places the counter at the horizontal centre and at 92.5% of the height.
        Vector2 point = counter.RelativeToAbsolute(new Vector2(0.5f, 0.925f));
        counter.X = point.x;
        counter.Y = point.y;
        counter.ButtonClicked += CounterNavigateTo;

        scroller = new SwipeController(MonoSingleton<InputManager>.Instance, true);
        scroller.itemCount = scenarios.Count;
        scroller.invertDirection = true;
        scroller.itemWidth = gap;
    }

    public event Action<int> ChooseScenario;

    public event Action<int> ShowScenarioDescription;

    public bool Visible
    {
        get
        {
            return root.Visible;
        }
        set
        {
            if (value)
            {
                // Refreshes each frame's percentage when the menu is shown. Frames and scenarios
                // share indices because both come from the same list.
                for (int i = 0; i < frameList.Count; i++)
                {
                    frameList[i].Progress = scenarios[i].Progress;
                }
            }
            root.Visible = value;
        }
    }

    public void Animate(float progress)
    {
        progress = Mathf.Clamp(progress, 0, 1);
        root.Y = Mathf.Lerp(rootVerticalStart, rootVerticalEnd, progress);
    }

    public void Dispose()
    {
        scroller.Dispose();
    }

    public void ResetPosition()
    {
        scroller.SetCurrentAndTarget(0, 0);
    }

    public void Update()
    {
        if (!Visible)
        {
            return;
        }

        scroller.enabled = draggable;
        scroller.Update();
        // Moves the container left by currentValue item widths. For example, currentValue 2 with a
        // gap of 900 gives X -1800, which brings frame 2 to frame 0's place.
        frames.X = -scroller.currentValue*scroller.itemWidth;

        // Rounds to the nearest index by adding 0.5 and truncating: 1.49 gives 1 and 1.5 gives 2.
        counter.Current = (int) (scroller.currentValue + 0.5f);

        for (int i = 0; i < frameList.Count; i++)
        {
            // Only the current frame and its direct neighbours are drawn. The current frame is at
            // full alpha and the neighbours at 0.3; all others are hidden.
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
        counter.Current = index;
        // The counter highlights the tapped page at once. After that, Update overwrites
        // counter.Current from the scroller's value on each frame while the scroller moves toward
        // the target.
        scroller.SetTarget(index);
    }

    private void ScenarioTap(int currentIndex)
    {
        // Ignores taps while the carousel is moving, so a drag that ends on a frame does not
        // select it.
        if (!scroller.GetIsAtRest())
        {
            return;
        }

        SystemHelper.Run(ChooseScenario, currentIndex);
    }

    private void ShowInfoTap(int currentIndex)
    {
        if (!scroller.GetIsAtRest())
        {
            return;
        }

        SystemHelper.Run(ShowScenarioDescription, currentIndex);
    }

    /// <summary>
    /// One carousel page, made of a shadow, a frame sprite, an info button, a ribbon, an optional
    /// thumbnail and a progress label. They share a container, and each piece is offset by i*gap.
    /// </summary>
    private class ScenarioFrame
    {
        private readonly GuiSprite frame;
        private readonly GuiLabel progress;
        private readonly GuiButton ribbon;
        private readonly GuiSprite shadow;
        private readonly GuiSprite thumbnail;
        private float alpha;
        private GuiButton info;
        private string thumbnailPathBase;

        public ScenarioFrame(GuiContainer scenarioFrameContainer, int i, Rect bounds, float gap, string thumbnailPath)
        {
            GuiContainer scenarioFrame = scenarioFrameContainer.CreateContainer();
            scenarioFrame.name = "ScenarioFrame" + i;

            shadow = scenarioFrame.CreateSprite(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "shadowActivePage");
            shadow.Bounds = BoundsHelper.Fit(Rect.MinMaxRect(bounds.x, bounds.yMax, bounds.xMax, 1), shadow.OriginalSize, FitType.FitWidthTop);
            // Moves the shadow into this page's column and shifts it by a fraction of its height
            // relative to the frame.
            shadow.Bounds = BoundsHelper.Translate(shadow.Bounds, i*gap, -shadow.Height/2.75f);
            shadow.Z = 0.1f;
            shadow.name = "Shadow";

            frame = scenarioFrame.CreateSprite(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "baseSceneSelection");
            frame.Bounds = BoundsHelper.Translate(bounds, i*gap, 0);
            frame.name = "Frame";

            info = scenarioFrame.CreateButton(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "iconInfo", "iconInfoHit");
            // Fits the info button into the frame's right 15% strip, with 40 units of padding, at
            // twice its sprite size, anchored bottom-right.
            info.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(Rect.MinMaxRect(frame.Bounds.xMax - (frame.RelativeToAbsolute(new Vector2(0.15f, 0))).x, frame.Bounds.y, frame.Bounds.xMax, frame.Bounds.yMax), 40), info.OriginalSize*2, FitType.BottomRight);
            info.Z = -0.2f;
            
            ribbon = scenarioFrame.CreateButton(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "ribbonInactive", "ribbon");
            ribbon.Mode = ButtonMode.Manual;
            // The ribbon's Toggled state is set from the Alpha setter below.
            ribbon.Bounds = BoundsHelper.Fit(Rect.MinMaxRect(frame.Bounds.xMax - (frame.RelativeToAbsolute(new Vector2(0.15f, 0))).x, frame.Bounds.y, frame.Bounds.xMax, frame.Bounds.yMax), ribbon.OriginalSize, FitType.FitWidthTop);
            ribbon.Z = -0.2f;
            ribbon.name = "Ribbon";
            // Nudges the ribbon by 12.2% of its height on both axes.
            ribbon.X += ribbon.Height*0.122f;
            ribbon.Y -= ribbon.Height*0.122f;

            thumbnailPathBase = thumbnailPath;
            if (thumbnailPath != null)
            {
                // When the thumbnail is marked Localizable, its OnLocalized handler can swap in a
                // per-language texture.
                thumbnail = scenarioFrame.CreateSprite(false, Resources.Load<Texture2D>(thumbnailPath));
                thumbnail.Bounds = BoundsHelper.Fit(BoundsHelper.Padding(frame.Bounds, 13), thumbnail.OriginalSize, FitType.Fill);
                thumbnail.Z = -0.05f;
                thumbnail.name = "Thumbnail";
                thumbnail.Localizable = true;
                thumbnail.OnLocalized += thumbnail_OnLocalized;
            }

            progress = scenarioFrame.CreateLabel(false, MonoSingleton<Global>.Instance.FontNormal);
            // Positions the label relative to the ribbon, with its font size tied to the label
            // height.
            progress.Bounds = BoundsHelper.Translate(ribbon.Bounds, ribbon.Width/1.9f, ribbon.Height/4f);
            progress.FontSize = progress.Height/7.5f;
            progress.Color = Color.white;
            // "New" stays until a non-null Progress value is set.
            progress.Text = "New";
            progress.Z = -0.3f;
            progress.name = "Score";
            progress.Localizable = true;
        }

        public event Action ShowScenarioDescription
        {
            // The event forwards straight to the info button, so subscribers attach directly to
            // that widget's TouchTap.
            add { info.TouchTap += value; }
            remove { info.TouchTap -= value; }
        }

        public event Action TouchTap
        {
            add { frame.TouchTap += value; }
            remove { frame.TouchTap -= value; }
        }

        private void thumbnail_OnLocalized(string language)
        {
            if (thumbnailPathBase != null)
            {
                // Loads the texture at the base path plus an underscore and the language. For
                // example, "thumbs/a" with "en" loads "thumbs/a_en".
                thumbnail.SetTexture(Resources.Load<Texture2D>(thumbnailPathBase + "_" + language));   
            }
        }

        public float Alpha
        {
            get { return alpha; }
            set
            {
                alpha = value;
                shadow.Alpha = value;
                frame.Alpha = value;
                ribbon.Alpha = value;

                if (thumbnail != null)
                {
                    thumbnail.Alpha = value;
                }
                
                progress.Alpha = value;
                // The ribbon is toggled only on the fully opaque current frame. Neighbours at 0.3
                // alpha and hidden frames show the inactive ribbon.
                ribbon.Toggled = Mathf.Approximately(value, 1.0f);
            }
        }

        public float? Progress
        {
            set
            {
                // A null value leaves the label text unchanged, for example still "New".
                if (!value.HasValue)
                    return;

                // A progress of 0.456 shows as "46%".
                progress.Text = Mathf.RoundToInt(value.Value*100).ToString() + "%";
            }
        }
    }
}
