/*
 * Shows a dimmed full-screen prompt while text is collected through InputManager. GetInput is a
 * coroutine that shows the title, requests text with completion and update callbacks, yields null
 * each frame until OnComplete clears the waiting flag, then hides the overlay and yields the
 * answer as its last value.
 */
using System.Collections;

namespace Obrerix.Proto
{
    using UnityEngine;

    public class KeyboardOverlay : Overlay
    {
        private GuiSprite background;
        private bool gettingText;
        private GuiLabel label;
        /// <summary>
        /// Holds the last completed input; reset at the start of each GetInput.
        /// </summary>
        private string answer = string.Empty;
        private string title = "Enter text";

        public static KeyboardOverlay Create(GuiContainer parent)
        {
            return Create<KeyboardOverlay>(parent, "Keyboard");
        }

        /// <summary>
        /// Callers read Current after the iterator ends to get the typed text. A second call while
        /// one is running yields string.Empty at once and stops.
        /// </summary>
        public IEnumerator GetInput(string title)
        {
            if (gettingText)
            {
                yield return string.Empty;
                yield break;
            }

            gettingText = true;
            answer = string.Empty;
            this.title = title;
            // The brackets echo what has been typed so far; OnUpdate refreshes them as input
            // arrives.
            label.Text = this.title + ":\n[]";

            Container.Visible = true;

            // Emit input
            InputManager.Instance.GetText(OnComplete, OnUpdate);

            // Wait for user input
            while (gettingText)
            {
                // One null per frame keeps the coroutine alive until OnComplete runs.
                yield return null;
            }

            Container.Visible = false;

            yield return answer;
        }

        public void Start()
        {
            // Transparent clickable dimm
            background = Container.CreateSprite(true, Global.Instance.GuiSpriteSheet, "white");
            background.name = "ExitArea";
            background.RelativeBounds = Rect.MinMaxRect(0, 0, 1, 1);
            background.Color = new Color(0, 0, 0, 0.5f);

            this.label = Container.CreateLabel(false, Global.Instance.FontNormal);
            this.label.Color = Color.white;
            // The label covers the whole dim area with centered text and a font a tenth of its
            // height.
            this.label.Bounds = this.background.Bounds;
            this.label.HorizontalAlignment = HorizontalAlignment.Center;
            this.label.VerticalAlignment = VerticalAlignment.Middle;
            label.Z = -0.1f;
            label.FontSize = label.Height/10;
            label.Text = title;

            // Invisible by default
            Container.Visible = false;
        }

        private void OnUpdate(string text)
        {
            label.Text = title + ":\n[" + text + "]";
        }

        /// <summary>
        /// Ends the wait loop in GetInput, which then hides the overlay and yields this text.
        /// </summary>
        private void OnComplete(string text)
        {
            answer = text;
            gettingText = false;
        }
    }
}
