/*
 * Builds a tappable background panel with one bullet and label per item. MarkCorrect looks both up
 * by the item's index. A tap on the panel runs the Slide coroutine, which moves X between the
 * position set at creation and a position near the window's right edge. The sliding flag makes
 * taps during a move do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A panel listing words, each behind a bullet, on a background image; words found are marked in
/// green. A tap on the panel slides it out of view to the right edge (only the bullets stay in
/// view) and back.
/// </summary>
public class GuiWordList : GuiContainer
{
    /// <summary>
    /// The length of each slide, handed to Interpolator.Lerp.
    /// </summary>
    private const float SlideDuration = 0.3f;
    /// <summary>
    /// Inset of the rows from the panel's edges, and the margin kept to the right of the bullets
    /// once the panel is hidden.
    /// </summary>
    private const float Padding = 20.0f;

    private readonly List<GuiSprite> bullets = new List<GuiSprite>();
    private readonly List<GuiLabel> labels = new List<GuiLabel>();
    private bool hidden;
    private bool sliding;
    private float shownX;
    private float hiddenX;

    // Static Methods ------------------------------------------------------

    /// <summary>
    /// The panel spans <paramref name="relativeWidth"/> of the window from <paramref name="relativeX"/>,
    /// below the top bar.
    /// </summary>
    public static GuiWordList Create(Gui layer, SpriteSheet sheet, SpriteFont font, string background, string bullet,
        float relativeWidth, float relativeX, string[] items)
    {
        GameObject listObject = new GameObject("GuiWordList");

        GuiWordList list = listObject.AddComponent<GuiWordList>();
        list.InitializeWordList(layer, sheet, font, background, bullet, relativeWidth, relativeX, items);

        return list;
    }

    // Public Methods ------------------------------------------------------

    public void MarkCorrect(int index)
    {
        // The index follows the order of items given to Create. One outside the list throws from
        // the List indexer.
        bullets[index].Color = Color.green;
        labels[index].Color = Color.green;
    }

    // Private Methods -----------------------------------------------------

    private void InitializeWordList(Gui layer, SpriteSheet sheet, SpriteFont font, string background, string bullet,
        float relativeWidth, float relativeX, string[] items)
    {
        InitializeGuiObject(layer, false);

        // The panel covers the vertical band from 15% to 95% of the window.
        Bounds = RelativeToAbsolute(Rect.MinMaxRect(relativeX, 0.15f, relativeX + relativeWidth, 0.95f));

        GuiSprite panel = CreateSprite(true, sheet, background);
        panel.Bounds = new Rect(0, 0, Width, Height);
        panel.Z = 0.01f;
        // Only the panel is created interactive, so taps on bullets and labels also reach it and
        // slide the whole list.
        panel.TouchTap += () => StartCoroutine(Slide());

        Rect rows = BoundsHelper.Padding(panel.Bounds, Padding);
        for (int i = 0; i < items.Length; i++)
        {
            Rect row = BoundsHelper.Cell(rows, 1, items.Length, i);
            Rect bulletBounds = BoundsHelper.Fit(row, Vector2.one, FitType.FitHeightLeft);

            GuiSprite itemBullet = CreateSprite(false, sheet, bullet);
            // The bullet box is shrunk by a quarter of its height: in a row 80 units high, the
            // inset is 20.
            itemBullet.Bounds = BoundsHelper.Padding(bulletBounds, bulletBounds.height * 0.25f);
            bullets.Add(itemBullet);

            GuiLabel label = CreateLabel(false, font);
            label.Bounds = Rect.MinMaxRect(bulletBounds.xMax, row.y, row.xMax, row.yMax);
            // Text scales with the row: an 80-unit row gets a font size of 32.
            label.FontSize = row.height * 0.4f;
            label.WordWrap = true;
            label.VerticalAlignment = VerticalAlignment.Middle;
            label.Color = Color.black;
            label.Text = items[i];
            labels.Add(label);
        }

        // The position set from Bounds above is where the panel returns when shown.
        shownX = X;
        // Puts the left edge so that only the bullet column plus Padding stays on screen. With a
        // window 1000 wide, a bullet ending at 70 and Padding 20, X becomes 910. With no items,
        // only Padding stays.
        hiddenX = Gui.Window.Width - (items.Length > 0 ? bullets[0].Bounds.xMax + Padding : Padding);
    }

    private IEnumerator Slide()
    {
        // A tap during a slide is dropped rather than reversing it mid-way.
        if (sliding)
        {
            yield break;
        }

        sliding = true;
        // Toggled before the move, so the target is the new state and a later tap goes back.
        hidden = !hidden;

        // Starting from the current X keeps the motion continuous.
        float from = X;
        float to = hidden ? hiddenX : shownX;
        IEnumerator interpolator = Interpolator.Lerp(from, to, SlideDuration, true);
        while (interpolator.MoveNext())
        {
            X = (float) interpolator.Current;
            yield return null;
        }

        // Cleared only after the last step, so the next tap can start the return.
        sliding = false;
    }
}
