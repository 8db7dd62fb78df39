/*
 * Keeps a word-wrapped TextBox as the scrolled content: Text and FontSize changes re-measure it,
 * its height becomes the content height handed to the base container, and each scroll update moves
 * the box by Scroll and clips it to the window.
 */
using UnityEngine;

/// <summary>
/// A text longer than its window, wrapped at the window's width and scrolled by dragging
/// (see GuiScrollableContainer).
/// </summary>
public class GuiScrollableLabel : GuiScrollableContainer
{
    private TextBox textBox;

    public Color Color
    {
        get { return textBox.Color; }
        set { textBox.Color = value; }
    }

    public float FontSize
    {
        get { return textBox.FontSize; }
        set
        {
            textBox.FontSize = value;
            UpdateContent();
        }
    }

    public string Text
    {
        get { return textBox.Text; }
        set
        {
            textBox.Text = value;
            UpdateContent();
        }
    }

    // Static Methods ------------------------------------------------------

    public static GuiScrollableLabel Create(Gui layer, SpriteFont font, string elevatorImage, Vector2 elevatorSize,
        float elevatorOffset)
    {
        GameObject labelObject = new GameObject("GuiScrollableLabel");

        GuiScrollableLabel label = labelObject.AddComponent<GuiScrollableLabel>();
        label.InitializeScrollableLabel(layer, font, elevatorImage, elevatorSize, elevatorOffset);

        return label;
    }

    // Protected Methods ---------------------------------------------------

    protected override void OnSizeChanged()
    {
        UpdateContent();
    }

    protected override void UpdateScroll()
    {
        base.UpdateScroll();

        if (textBox != null)
        {
            // Local y points up, so a positive Scroll lifts the text: with 500 units of text in a
            // 200-unit window at Progress 0.5, Scroll is 150 and the lines from 150 to 350 show.
            textBox.transform.localPosition = new Vector3(0, Scroll, 0);
            // Without the clip, the lifted text would draw above and below the window.
            textBox.ClipRect = WorldBounds;
        }
    }

    // Private Methods -----------------------------------------------------

    private void InitializeScrollableLabel(Gui layer, SpriteFont font, string elevatorImage, Vector2 elevatorSize,
        float elevatorOffset)
    {
        textBox = TextBox.Create(font, false);
        textBox.WordWrap = true;
        textBox.transform.parent = transform;
        textBox.transform.localPosition = Vector3.zero;

        // The text box exists before this call, so the UpdateScroll calls that the container makes
        // from here on find it.
        InitializeScrollableContainer(layer, elevatorImage, elevatorSize, elevatorOffset);
    }

    // The text is as wide as the window and as tall as its lines.
    private void UpdateContent()
    {
        // Guards size changes that arrive before InitializeScrollableLabel has built the text box.
        if (textBox == null)
        {
            return;
        }

        // The width is set before TextHeight is read, so the measured height is that of the text
        // wrapped at the window's width.
        textBox.Width = Width;
        textBox.Height = textBox.TextHeight;
        // This re-clamps Progress against the new length and reruns UpdateScroll, so the text and
        // elevator follow.
        SetContentHeight(textBox.TextHeight);
    }
}
