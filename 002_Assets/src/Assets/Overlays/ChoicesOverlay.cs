/*
 * Shows up to four tappable answer panels under a title and hands the picked choice's Result back
 * through a coroutine. Callers queue options with AddChoice, may set a one-shot title with
 * SetChoiceTitle, then run ShowChoices and read its last yielded value. Start builds the dim
 * backdrop, the title, four ChoiceItem panels and a time bar once, and Show and Hide then toggle
 * them. While a pick is pending, a tap raises ChoiceItem.Selected, and OnChoiceSelected records
 * it. A positive time limit picks the first listed option when it runs out. Update pulses the
 * picked panel for AnimateDelay seconds, then the overlay hides and the queue is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EasyScript;
using UnityEngine;

public class ChoicesOverlay : Overlay
{
    #region Constants

    private const float AnimateDelay = 0.75f;
    private const float AnimateSpeed = 10.0f;
    /// <summary>
    /// Count of ChoiceItem panels built in Start and the cap on how many queued choices are shown
    /// at once.
    /// </summary>
    private const int ChoiceCount = 4;
    private const float ChoicePadding = 15.0f;

    #endregion

    #region Private Fields

    /// <summary>
    /// Pulse colour for choices whose Color tag is neither "good" nor "bad".
    /// </summary>
    private readonly Color animationColor = new Color32(0x35, 0xD2, 0xEE, 0xFF);
    /// <summary>
    /// -1 means no panel is pulsing, and Update does nothing while it holds.
    /// </summary>
    private int animateIndex = -1;
    /// <summary>
    /// -1 means no pick yet, and the wait loop in ShowChoices spins until this changes.
    /// </summary>
    private int choiceIndex = -1;
    private readonly List<ChoiceItem> choiceItems = new List<ChoiceItem>();
    private readonly List<Choice> choices = new List<Choice>();
    private GuiProgressBar timeBar;
    private ChoiceTitle choiceTitle;
    /// <summary>
    /// True only while ShowChoices waits for a pick. It gates OnChoiceSelected and makes a second
    /// concurrent ShowChoices yield -1.
    /// </summary>
    private bool choosing;
    private float timer;
    private int visibleCount;
    /// <summary>
    /// One-shot title from SetChoiceTitle, used over the caller's title and cleared after each
    /// completed pick.
    /// </summary>
    private string overrideTitle;

    #endregion

    #region Methods

    /// <summary>
    /// Resetting timer starts the sine pulse at sin(0) = 0, so the blend begins halfway: (0 + 1) /
    /// 2 = 0.5.
    /// </summary>
    private void Animate(int choiceIndex)
    {
        timer = 0;
        animateIndex = choiceIndex;
    }

    private void Begin(IList<string> choices, string title)
    {
        Show(choices, title);
    }

    private void End()
    {
        Hide();
    }

    /// <summary>
    /// Resetting colours to white stops a previous pulse from carrying into the next set of
    /// choices.
    /// </summary>
    private void Hide()
    {
        animateIndex = -1;
        choiceItems.ForEach(choiceItem => choiceItem.Color = Color.white);
        choiceItems.ForEach(choiceItem => choiceItem.Visible = false);
        visibleCount = 0;
        Container.Visible = false;
    }

    private void Initialize(GameManager manager)
    {
        Container.Z = -2.0f;
    }

    /// <summary>
    /// Taps outside a pending pick, including those during the closing pulse, are ignored.
    /// </summary>
    private void OnChoiceSelected(int index)
    {
        if (choosing)
            choiceIndex = index;
    }

    /// <summary>
    /// Hide runs first so panels from the last set don't stay visible. An empty list leaves the
    /// overlay hidden.
    /// </summary>
    private void Show(IList<string> choices, string title)
    {
        Hide();

        visibleCount = choices.Count;
        if (visibleCount == 0)
            return;

        // Example: six texts give visibleCount 4, so only the first four are shown and the last
        // two can't be tapped.
        if (visibleCount > ChoiceCount)
            visibleCount = ChoiceCount;

        for (var i = 0; i < visibleCount; i++)
        {
            choiceItems[i].Text = choices[i];
            choiceItems[i].Visible = true;
        }

        choiceTitle.Text = title;
        Container.Visible = true;
    }

    /// <summary>
    /// Runs once before the overlay is used. It lays out the title and panels in the top 90% of the
    /// container, padded by 35, and puts the time bar in the bottom 10%.
    /// </summary>
    private void Start()
    {
        // Half-transparent black backdrop spanning the whole container behind the panels.
        var inputClickSprite = Container.CreateSprite(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "white.png");
        inputClickSprite.Color = new Color(0, 0, 0, 0.5f);
        inputClickSprite.name = "ChoicesClick";
        inputClickSprite.RelativeBounds = Rect.MinMaxRect(0, 0, 1, 1);
        inputClickSprite.Z = 1.1f;

        var bounds = inputClickSprite.RelativeToAbsolute(Rect.MinMaxRect(0, 0.1f, 1f, 1));
        bounds = BoundsHelper.Padding(bounds, 35f);
        choiceTitle = new ChoiceTitle(Container, bounds);

        for (var i = 0; i < ChoiceCount; i++)
        {
            var choiceItem = new ChoiceItem(Container, i, bounds);
            choiceItem.Selected += OnChoiceSelected;
            choiceItems.Add(choiceItem);
        }

        timeBar = Container.CreateProgressBar(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "menuBarEndOff", "menuBarEndOn", "menuBarMiddleOff", "menuBarMiddleOn", "menuBarProgressEnd");
        timeBar.name = "Progress";
        timeBar.Bounds = timeBar.RelativeToAbsolute(Rect.MinMaxRect(0, 0, 1, 0.1f));
        timeBar.Z = 0.9f;
        timeBar.Value = 0.5f;

        // Start hidden until ShowChoices supplies texts.
        Hide();
    }

    /// <summary>
    /// The color tag "good", "bad", "ignore" or anything else picks the pulse colour and decides
    /// whether good answers are revealed. Entries wait in the queue until the next ShowChoices uses
    /// them and clears them.
    /// </summary>
    public void AddChoice(object result, string text, string color = "")
    {
        choices.Add(new Choice {Text = text, Result = result, Color = color});
    }

    /// <summary>
    /// The blend swings between 0 and 1 at AnimateSpeed 10, with a period of 2π/10 ≈ 0.63 s, so
    /// about one pulse fits into AnimateDelay.
    /// </summary>
    private void Update()
    {
        if (animateIndex != -1)
        {
            timer += Time.deltaTime;
            var choiceItem = choiceItems[animateIndex];
            var blend = (Mathf.Sin(timer*AnimateSpeed) + 1)/2;
            choiceItem.Color = Color.Lerp(Color.white, GetChoiceColor(choices[animateIndex]), blend);

            // When the pick is not tagged "good" or "ignore", every other shown option tagged
            // "good" turns solid green.
            if ((choices[animateIndex].Color != "good") && (choices[animateIndex].Color != "ignore"))
            {
                for (var i = 0; i < visibleCount; i++)
                {
                    if (i != animateIndex && choices[i].Color == "good")
                    {
                        var item = choiceItems[i];
                        item.Color = GetChoiceColor(choices[i]);
                    }
                }
            }
        }
    }

    private Color GetChoiceColor(Choice choice)
    {
        // "ignore" and any unknown tag fall through to animationColor.
        switch (choice.Color)
        {
            case "good":
                return new Color(0.2f, 0.9f, 0.2f);
            case "bad":
                return new Color(0.9f, 0.2f, 0.2f);
            default:
                return animationColor;
        }
    }

    #endregion

    /// <summary>
    /// Use this factory so Initialize sets the container depth to -2.
    /// </summary>
    public static ChoicesOverlay Create(GuiContainer parent, GameManager manager)
    {
        var overlay = Create<ChoicesOverlay>(parent, "Choices");
        overlay.Initialize(manager);

        return overlay;
    }

    /// <summary>
    /// Meant to run as a coroutine. The caller reads the final yielded value, which is the chosen
    /// Result, or -1 if a pick is already pending or nothing was queued.
    /// </summary>
    public IEnumerator ShowChoices(bool shuffle, string title, float timeLimit)
    {
        if (choosing || (choices.Count == 0))
        {
            yield return -1;
            yield break;
        }

        // The queue is shuffled in place before the texts are taken from it, so panel i and
        // choices[i] still match.
        if (shuffle)
            SystemHelper.Shuffle(choices);

        var actualTitle = !string.IsNullOrEmpty(overrideTitle) ? overrideTitle : title;

        Begin(choices.Select(choice => choice.Text).ToArray(), actualTitle);
        choosing = true;
        choiceIndex = -1;
        var needsTime = timeLimit > 0;
        timeBar.Value = 0;
        timeBar.Visible = needsTime;
        var choiceTimer = 0f;

        // Example: with timeLimit 5, after 2.5 s the bar reads 0.5. At 5 s it is clamped to 1 and
        // choiceIndex becomes 0, which is the first shown option after any shuffle.
        while (choiceIndex == -1)
        {
            if (needsTime)
            {
                choiceTimer += Time.deltaTime;
                if (choiceTimer >= timeLimit)
                {
                    choiceTimer = timeLimit;
                    choiceIndex = 0;
                }
                timeBar.Value = choiceTimer/timeLimit;
            }

            yield return null;
        }
        timeBar.Visible = false;

        Animate(choiceIndex);

        // Cleared before the pulse delay so taps during the animation don't change the pick.
        choosing = false;
        yield return new WaitForSeconds(AnimateDelay);

        End();
        // The result is read before Clear, because the index points into the queue being emptied.
        var result = choices[choiceIndex].Result;
        choices.Clear();

        overrideTitle = null;

        yield return result;
    }

    public void SetChoiceTitle(string text)
    {
        overrideTitle = text;
    }

    private class Choice
    {
        public object Result { get; set; }

        public string Text { get; set; }

        public string Color { get; set; }
    }

    /// <summary>
    /// One tappable answer panel in cell index + 1 of a one-by-five split of the layout bounds,
    /// leaving cell 0 for the title.
    /// </summary>
    private class ChoiceItem
    {
        #region Private Fields

        private GuiNineSlice background;
        private GuiContainer container;
        private readonly int index;
        private GuiLabel label;

        #endregion

        #region Constructors

        public ChoiceItem(GuiContainer parent, int index, Rect bounds)
        {
            var blockBounds = BoundsHelper.Cell(bounds, 1, 5, index + 1);

            container = parent.CreateContainer();
            this.index = index;
            container.name = "ChoiceItem" + index;

            background = container.CreateNineSlice(true, MonoSingleton<Global>.Instance.GuiSpriteSheet, "dialogPlayer#");
            background.Z = 1;
            background.Bounds = BoundsHelper.Padding(blockBounds, ChoicePadding);
            // Forwards the tap to Selected with this panel's fixed index, captured at
            // construction.
            background.TouchTap += () => SystemHelper.Run(Selected, this.index);

            label = container.CreateLabel(false, MonoSingleton<Global>.Instance.FontNormal);
            label.Color = Color.black;
            label.Z = 0.9f;
            label.Bounds = BoundsHelper.Padding(background.Bounds, 20, 10);
            label.WordWrap = true;
            label.HorizontalAlignment = HorizontalAlignment.Center;
            label.VerticalAlignment = VerticalAlignment.Middle;
            // The font size is 40% of the padded label height.
            label.FontSize = label.Height/2*0.8f;
        }

        #endregion

        #region Public Events

        public event System.Action<int> Selected;

        #endregion

        #region Public Properties

        /// <summary>
        /// Write-only setters that pass straight through to the background, label or container.
        /// </summary>
        public Color Color
        {
            set { background.Color = value; }
        }

        public string Text
        {
            set { label.Text = value; }
        }

        public bool Visible
        {
            set { container.Visible = value; }
        }

        #endregion
    }

    /// <summary>
    /// Title panel in cell 0 of the same split used by the ChoiceItems.
    /// </summary>
    private class ChoiceTitle
    {
        #region Constants

        private const string DefaultText = "Make your choice";

        #endregion

        #region Private Fields

        private GuiNineSlice background;
        private GuiContainer container;
        private GuiLabel label;

        #endregion

        #region Constructors

        public ChoiceTitle(GuiContainer parent, Rect bounds)
        {
            var blockBounds = BoundsHelper.Cell(bounds, 1, 5, 0);

            container = parent.CreateContainer();
            container.name = "ChoiceTitle";
            
            background = container.CreateNineSlice(false, MonoSingleton<Global>.Instance.GuiSpriteSheet, "dialogNarrator#");
            background.Z = 1;
            background.Bounds = BoundsHelper.Padding(blockBounds, ChoicePadding);

            label = container.CreateLabel(false, MonoSingleton<Global>.Instance.FontNormal);
            label.Color = Color.white;
            label.Z = 0.9f;
            label.Bounds = BoundsHelper.Padding(background.Bounds, 20, 10);
            label.WordWrap = true;
            label.HorizontalAlignment = HorizontalAlignment.Center;
            label.VerticalAlignment = VerticalAlignment.Middle;
            label.FontSize = label.Height/2*0.75f;

            // Null shows DefaultText until a title is set.
            Text = null;
        }

        #endregion

        #region Public Properties

        public string Text
        {
            set
            {
                // Null or empty falls back to DefaultText, so a choice set with no title still
                // shows a prompt.
                label.Text = string.IsNullOrEmpty(value) ? DefaultText : value;
            }
        }

        public bool Visible
        {
            set { container.Visible = value; }
        }

        #endregion
    }
}
