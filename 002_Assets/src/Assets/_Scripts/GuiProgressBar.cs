using UnityEngine;

/// <summary>
/// A horizontal bar filled from the left to Value (0..1): the empty bar is an end image on each
/// side with a middle image stretched between them; the filled part is the "on" end, the "on"
/// middle stretched to the value and the progress end image at its tip. The ends keep their
/// images' proportions at the bar's height.
/// </summary>
public class GuiProgressBar : GuiObject
{
    private GuiSprite leftEnd;
    private GuiSprite middle;
    private GuiSprite rightEnd;
    private GuiSprite fillEnd;
    private GuiSprite fillMiddle;
    private GuiSprite fillTip;
    private float value;

    public float Value
    {
        get { return value; }
        set
        {
            this.value = Mathf.Clamp(value, 0, 1);
            UpdateParts();
        }
    }

    // Static Methods ------------------------------------------------------

    public static GuiProgressBar Create(Gui layer, bool interactive, SpriteSheet spriteSheet, string endOff, string endOn,
        string middleOff, string middleOn, string progressEnd)
    {
        GameObject barObject = new GameObject("GuiProgressBar");

        GuiProgressBar bar = barObject.AddComponent<GuiProgressBar>();
        bar.InitializeProgressBar(layer, interactive, spriteSheet, endOff, endOn, middleOff, middleOn, progressEnd);

        return bar;
    }

    // Protected Methods ---------------------------------------------------

    protected override void OnSizeChanged()
    {
        UpdateParts();
    }

    // Private Methods -----------------------------------------------------

    private void InitializeProgressBar(Gui layer, bool interactive, SpriteSheet spriteSheet, string endOff, string endOn,
        string middleOff, string middleOn, string progressEnd)
    {
        InitializeGuiObject(layer, interactive);

        leftEnd = CreatePart(spriteSheet, endOff, 0);
        middle = CreatePart(spriteSheet, middleOff, 0);
        rightEnd = CreatePart(spriteSheet, endOff, 0);
        fillEnd = CreatePart(spriteSheet, endOn, -0.01f);
        fillMiddle = CreatePart(spriteSheet, middleOn, -0.01f);
        fillTip = CreatePart(spriteSheet, progressEnd, -0.01f);

        UpdateParts();
    }

    private GuiSprite CreatePart(SpriteSheet spriteSheet, string image, float z)
    {
        GuiSprite part = GuiSprite.Create(Gui, false, spriteSheet, image);
        part.name = image;
        part.Parent = transform;
        part.Position = new Vector3(0, 0, z);
        return part;
    }

    private float WidthAtHeight(GuiSprite part)
    {
        Vector2 original = part.OriginalSize;
        return original.y > 0 ? original.x * Height / original.y : 0;
    }

    private void UpdateParts()
    {
        if (fillTip == null)
        {
            return;
        }

        float endWidth = WidthAtHeight(leftEnd);
        float inner = Mathf.Max(Width - 2 * endWidth, 0);
        float filled = inner * value;

        leftEnd.Bounds = new Rect(0, 0, endWidth, Height);
        middle.Bounds = new Rect(endWidth, 0, inner, Height);
        rightEnd.Bounds = new Rect(endWidth + inner, 0, endWidth, Height);

        fillEnd.Bounds = new Rect(0, 0, endWidth, Height);
        fillMiddle.Bounds = new Rect(endWidth, 0, filled, Height);
        fillTip.Bounds = new Rect(endWidth + filled, 0, WidthAtHeight(fillTip), Height);

        fillEnd.Visible = value > 0;
        fillMiddle.Visible = value > 0;
        fillTip.Visible = value > 0;
    }
}
