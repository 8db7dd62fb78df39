/*
 * Shows the game's journal log as a sliding panel whose text comes from the Journal kept in
 * dynamic game state. Add appends entries to that model, optionally wrapped in a color tag. Open
 * copies the model's full text into the scrollable label, scrolls it to the end, makes the overlay
 * visible and slides the movable panel into place while fading in the dim background. Tapping the
 * dim area or the exit button slides it back out, hides it and sets GameManager.IsInteractive to
 * true, and the animating flag makes Open and Close do nothing while a slide runs.
 */
using System;
using System.Collections;
using Obrerix.Data;
using Obrerix.Model;
using UnityEngine;

namespace Obrerix.Proto
{
    public class JournalOverlay : Overlay
    {
        private const float AnimationDuration = 0.35f;

        /// <summary>
        /// True from Open or Close until the matching coroutine finishes.
        /// </summary>
        private bool animating;
        private GuiSprite background;
        /// <summary>
        /// Dim level captured in Start and used as the fade target.
        /// </summary>
        private float backgroundAlpha;

        // GUI Components
        private GuiSprite exitButton;
        private GuiContainer logContainer;
        private GuiScrollableLabel logLabel;
        private GuiContainer movable;

        /// <summary>
        /// The Journal instance held in dynamic state, bound once in Initialize.
        /// </summary>
        public Journal Model { get; private set; }

        private GameManager GameManager { get; set; }

        public static JournalOverlay Create(GuiContainer parent, ScenarioModel scenario, GameManager manager)
        {
            var result = Create<JournalOverlay>(parent, "Journal");
            result.Initialize(scenario, manager);
            return result;
        }

        /// <summary>
        /// With a color, the entry is wrapped in a color tag and ends with a newline; without one,
        /// the text is appended as given and no newline is added. Example: Add("Found key", "red")
        /// appends "&lt;color=red&gt;Found key&lt;/color&gt;\n".
        /// </summary>
        public void Add(string text, string color = null)
        {
            if (!string.IsNullOrEmpty(color))
            {
                Model.Add("<color=" + color + ">" + text + "</color>\n");
            }
            else
            {
                Model.Add(text);
            }
        }

        public void Open()
        {
            if (animating)
            {
                return;
            }

            animating = true;
            // The label is filled only here, so entries added while the journal is open appear at
            // the next Open; Progress = 1 then scrolls to the newest line.
            logLabel.Text = Model.Text;

            // Force update to show last line
            logLabel.Progress = 1;

            // Activate the container
            Container.Visible = true;
            logContainer.Visible = true;

            StartCoroutine(OpenCoroutine());
        }

        private void Close()
        {
            if (animating)
            {
                return;
            }

            animating = true;
            StartCoroutine(CloseCoroutine());
        }

        private IEnumerator CloseCoroutine()
        {
            // Off-screen offset for the slide out: the negated absolute y of movable's relative
            // corner (1, 1).
            var target = -movable.RelativeToAbsolute(new Vector2(1, 1)).y;

            var interpolator = Interpolator.Lerp(0, 1, AnimationDuration, true);
            while (interpolator.MoveNext())
            {
                var t = (float)interpolator.Current;

                background.Alpha = Mathf.Lerp(backgroundAlpha, 0, t);
                movable.Y = Mathf.Lerp(0, target, t);

                yield return null;
            }

            // Hide runs only after the slide completes, so the panel stays visible while it moves.
            Hide();

            GameManager.IsInteractive = true;

            animating = false;

            yield return null;
        }

        /// <summary>
        /// Only hides the container; no objects are created per Open, so nothing is destroyed here.
        /// </summary>
        private void Hide()
        {
            // Hide to avoid interaction
            Container.Visible = false;
        }

        private void Initialize(ScenarioModel scenario, GameManager game)
        {
            GameManager = game;
            // The model is read once here, so game state must already hold the journal when the
            // overlay is created.
            Model = GameManager.State.Dynamic.Journal;
        }

        private IEnumerator OpenCoroutine()
        {
            // The panel starts at this offset and is lerped to Y = 0 over AnimationDuration.
            var target = -movable.RelativeToAbsolute(new Vector2(1, 1)).y;

            var interpolator = Interpolator.Lerp(0, 1, AnimationDuration, true);
            while (interpolator.MoveNext())
            {
                var t = (float)interpolator.Current;

                background.Alpha = Mathf.Lerp(0, backgroundAlpha, t);
                movable.Y = Mathf.Lerp(target, 0, t);

                yield return null;
            }

            animating = false;

            yield return null;
        }

        /// <summary>
        /// Reads GameManager for the header caption, so Initialize, called from Create, must have
        /// run before this.
        /// </summary>
        private void Start()
        {
            // Transparent clickable dimm
            background = Container.CreateSprite(true, Global.Instance.GuiSpriteSheet, "white");
            background.name = "ExitArea";
            background.RelativeBounds = Rect.MinMaxRect(0, 0, 1, 1);
            background.TouchTap += Close;
            // Sits behind every panel part; tapping it closes the journal.
            background.Z = 1.1f;
            background.Color = new Color(0, 0, 0, 0.5f);

            backgroundAlpha = background.Alpha;

            // Create movable container
            movable = Container.CreateContainer();

            // Create log container
            logContainer = movable.CreateContainer();
            logContainer.name = "LogContainer";
            logContainer.Z = 0.9f;

            var top = logContainer.CreateSprite(true, Global.Instance.GuiSpriteSheet, "topJournal");
            top.Bounds = BoundsHelper.Fit(top.RelativeToAbsolute(Rect.MinMaxRect(0, 0.05f, 1, 0.30f)), top.OriginalSize, FitType.FitHeightCenter);
            top.Z = -0.02f;
            top.Localizable = true;
            
            // Create left log frame sprite
            var margin = 5.0f;
            var layoutBorder = 0.05f;
            var topMargin = 0.25f;
            var frame = logContainer.CreateSprite(true, Global.Instance.GuiSpriteSheet, "fundoJournalMiolo");
            // The frame starts at a fixed 0.25 from the top rather than below the header, and the
            // next line trims margin from its left side.
            frame.Bounds = frame.RelativeToAbsolute(Rect.MinMaxRect(top.RelativeBounds.x, topMargin, top.RelativeBounds.xMax - layoutBorder, 1 - layoutBorder));
            frame.Bounds = Rect.MinMaxRect(frame.X + margin, frame.Y, frame.X + frame.Width, frame.Y + frame.Height);

            // Create right info frame sprite
            var info = logContainer.CreateSprite(true, Global.Instance.GuiSpriteSheet, "fundoLateralInventory");
            // Side panel is the 0.05-wide strip beside the frame, with margin trimmed from its
            // right side.
            info.Bounds = info.RelativeToAbsolute(Rect.MinMaxRect(top.RelativeBounds.xMax - layoutBorder, topMargin, top.RelativeBounds.xMax, 1 - layoutBorder));
            info.Bounds = Rect.MinMaxRect(info.X, info.Y, info.X + info.Width - margin, info.Y + info.Height);

            // Create log label
            var elevatorSize = info.Width * 0.5f;
            logLabel = logContainer.CreateScrollableLabel(Global.Instance.FontNormal, "elevadorJournal", new Vector2(elevatorSize, 0));
            logLabel.name = "LogLabel";
            // The label starts slightly above the header's bottom edge and runs to the frame's
            // bottom, inset by 10 percent of frame width and 5 percent of frame height.
            logLabel.Bounds = BoundsHelper.Padding(Rect.MinMaxRect(frame.Bounds.x, top.Bounds.yMax - top.Height * 0.08f, frame.Bounds.xMax, frame.Bounds.yMax), frame.Width * 0.1f, frame.Height * 0.05f);
            logLabel.ElevatorOffset = info.Bounds.x - logLabel.Bounds.xMax + (info.Width / 2 - elevatorSize / 2);
            logLabel.Color = Color.black;
            // Font size is a sixteenth of the label height.
            logLabel.FontSize = logLabel.Height/16;
            logLabel.Z = -0.01f;

            // Create frame/info separator sprite
            var separatorWidth = logContainer.PixelToAbsolute(2);
            var separator = logContainer.CreateSprite(false, Global.Instance.GuiSpriteSheet, "separadorJournalVertical");
            separator.Bounds = info.Bounds;
            separator.Width = separatorWidth;
            separator.X -= separator.Width / 2;
            separator.Z = -0.015f;

            // Exit button
            exitButton = movable.CreateButton(true, Global.Instance.GuiSpriteSheet, "btnCloseJournal", "btnCloseJournalHit");
            // Created on movable rather than logContainer, so it moves with the panel while
            // staying outside the log group.
            exitButton.name = "ExitButton";
            // Placed like the inventory's exit button, but shifted only vertically.
            exitButton.Bounds = BoundsHelper.Fit(BoundsHelper.Translate(BoundsHelper.Padding(Rect.MinMaxRect(top.Bounds.xMax - top.Bounds.width * 0.08f, top.Bounds.y, top.Bounds.xMax, top.Bounds.yMax), top.Bounds.width * 0.02f), 0, -top.Height * 0.08f), exitButton.OriginalSize, FitType.FitWidthBottom);
            exitButton.Z = top.Z - 0.01f;
            exitButton.TouchRelease += () => Close();
         
            // Create top left label
            var topLabel = movable.CreateLabel(true, Global.Instance.FontNormal);
            // Caption covers 15 to 90 percent across the header art and 40 to 58 percent down it,
            // with a font 80 percent of its height and the scenario's name as text.
            topLabel.Bounds = new Rect(top.X + top.Width * 0.15f, top.Y + top.Height * 0.4f, top.Width * 0.75f, top.Height * 0.18f);
            topLabel.FontSize = topLabel.Height * 0.8f;
            topLabel.Color = Color.white;
            topLabel.Text = GameManager.State.Static.ScenarioData.NameOrId;
            topLabel.Localizable = true;
            topLabel.Z = top.Z - 0.01f;
            topLabel.VerticalAlignment = VerticalAlignment.Bottom;

            Hide();
        }
    }
}
