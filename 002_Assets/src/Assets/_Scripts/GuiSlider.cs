/*
 * Maps presses and drags to a 0..1 Value by the pointer's absolute position, not by the drag
 * amount. The Value setter clamps, moves the handle and raises ValueChanged, but only for a new
 * value. A size change re-lays the handle.
 */
using System;
using UnityEngine;

/// <summary>
/// A slider: a handle that the player presses or drags along the slider's bounds, horizontally or
/// vertically. Value goes from 0 (left, bottom) to 1 (right, top).
/// </summary>
public class GuiSlider : GuiObject
{
    private GuiSprite handle;
    private Orientation orientation;
    private float value;

    public event Action ValueChanged;

    public float Value
    {
        get { return value; }
        set
        {
            float clamped = Mathf.Clamp(value, 0, 1);
            // Pointer positions past an end clamp to the same 0 or 1, so dragging further out
            // raises no repeated events.
            if (clamped != this.value)
            {
                this.value = clamped;
                UpdateHandle();
                // Listeners run after the handle has moved, so they see it in place.
                SystemHelper.Run(ValueChanged);
            }
        }
    }

    // Static Methods ------------------------------------------------------

    public static GuiSlider Create(Gui layer, Orientation orientation, SpriteSheet spriteSheet, string handleImage)
    {
        GameObject sliderObject = new GameObject("GuiSlider");

        GuiSlider slider = sliderObject.AddComponent<GuiSlider>();
        slider.InitializeSlider(layer, orientation, spriteSheet, handleImage);

        return slider;
    }

    // Public Methods ------------------------------------------------------

    public override void OnTouchDrag(Vector2 amount)
    {
        // The drag amount is ignored: the handle jumps to wherever the pointer now is.
        MoveToPointer();
        base.OnTouchDrag(amount);
    }

    public override void OnTouchPress()
    {
        MoveToPointer();
        base.OnTouchPress();
    }

    // Protected Methods ---------------------------------------------------

    protected override void OnSizeChanged()
    {
        UpdateHandle();
    }

    // Private Methods -----------------------------------------------------

    private void InitializeSlider(Gui layer, Orientation orientation, SpriteSheet spriteSheet, string handleImage)
    {
        InitializeGuiObject(layer, true);

        this.orientation = orientation;

        handle = GuiSprite.Create(layer, false, spriteSheet, handleImage);
        handle.name = "Handle";
        handle.Parent = transform;
        handle.Position = new Vector3(0, 0, -0.01f);

        UpdateHandle();
    }

    // The value under the pointer: the handle's centre goes where the pointer is.
    private void MoveToPointer()
    {
        // The mouse position goes through the Gui camera into the slider's local space, where y is
        // negative below the top edge.
        Vector3 pointer = transform.InverseTransformPoint(Gui.camera.ScreenToWorldPoint(Input.mousePosition));

        if (orientation == Orientation.Horizontal)
        {
            // The range excludes the handle's width so that 1 puts its right edge at Width. With
            // Width 200, a handle 40 wide and pointer.x 100: (100 - 20) / 160 = 0.5. The Max keeps
            // the divisor at least 1 when the handle is as wide as the slider.
            Value = (pointer.x - handle.Width / 2) / Mathf.Max(Width - handle.Width, 1);
        }
        else
        {
            // -pointer.y is the distance down from the top, inverted so the top is 1. With Height
            // 200, a handle 40 high and pointer.y -20: 1 - (20 - 20) / 160 = 1.
            Value = 1 - (-pointer.y - handle.Height / 2) / Mathf.Max(Height - handle.Height, 1);
        }
    }

    // The handle keeps its image's proportions, as thick as the slider.
    private void UpdateHandle()
    {
        Vector2 original = handle.OriginalSize;

        if (orientation == Orientation.Horizontal)
        {
            // An image with no height gives a zero-width handle rather than a division by zero.
            float handleWidth = original.y > 0 ? original.x * Height / original.y : 0;
            handle.Bounds = new Rect(value * (Width - handleWidth), 0, handleWidth, Height);
        }
        else
        {
            float handleHeight = original.x > 0 ? original.y * Width / original.x : 0;
            // (1 - value) puts value 1 at the top (y 0) and 0 at the bottom.
            handle.Bounds = new Rect(0, (1 - value) * (Height - handleHeight), Width, handleHeight);
        }
    }
}
