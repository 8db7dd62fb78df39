using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A window on a content taller than itself: dragging scrolls the content up and down, the
/// controls added to it move with the content, and those out of the window hide. An elevator
/// image beside the window (ElevatorOffset to the right of it) shows where the window is;
/// its height is the elevator size's, or (with 0) the window's share of the content.
/// Progress goes from 0 (the top of the content shows) to 1 (its bottom shows).
/// </summary>
public class GuiScrollableContainer : GuiContainer
{
    private readonly List<KeyValuePair<GuiObject, float>> controls = new List<KeyValuePair<GuiObject, float>>();
    private float contentHeight;
    private GuiSprite elevator;
    private float elevatorOffset;
    private Vector2 elevatorSize;
    private float progress;

    public float ElevatorOffset
    {
        get { return elevatorOffset; }
        set { elevatorOffset = value; UpdateScroll(); }
    }

    public float Progress
    {
        get { return progress; }
        set { progress = Mathf.Clamp(value, 0, 1); UpdateScroll(); }
    }

    /// <summary>
    /// How far the content is scrolled up, in GUI units.
    /// </summary>
    protected float Scroll
    {
        get { return progress * Mathf.Max(contentHeight - Height, 0); }
    }

    // Static Methods ------------------------------------------------------

    public static GuiScrollableContainer Create(Gui layer, string elevatorImage, Vector2 elevatorSize, float elevatorOffset)
    {
        GameObject containerObject = new GameObject("GuiScrollableContainer");

        GuiScrollableContainer container = containerObject.AddComponent<GuiScrollableContainer>();
        container.InitializeScrollableContainer(layer, elevatorImage, elevatorSize, elevatorOffset);

        return container;
    }

    // Public Methods ------------------------------------------------------

    /// <summary>
    /// Puts a control in the content. Its bounds are in the units of the container's parent once
    /// moved by <paramref name="offset"/>; dragging the control scrolls too.
    /// </summary>
    public void AddScrollableControl(GuiObject control, Vector2 offset)
    {
        Vector3 position = control.Position;
        control.Parent = transform;
        control.Position = new Vector3(position.x - offset.x - X, position.y + offset.y + Y, position.z);
        control.TouchDrag += OnDrag;

        controls.Add(new KeyValuePair<GuiObject, float>(control, control.Y + Scroll));
        UpdateScroll();
    }

    public override void OnTouchDrag(Vector2 amount)
    {
        OnDrag(amount);
        base.OnTouchDrag(amount);
    }

    public void SetContentHeight(float height)
    {
        contentHeight = height;
        Progress = progress;
    }

    // Protected Methods ---------------------------------------------------

    protected void InitializeScrollableContainer(Gui layer, string elevatorImage, Vector2 elevatorSize, float elevatorOffset)
    {
        InitializeGuiObject(layer, true);

        this.elevatorSize = elevatorSize;
        this.elevatorOffset = elevatorOffset;

        elevator = GuiSprite.Create(layer, false, MonoSingleton<Global>.Instance.GuiSpriteSheet, elevatorImage);
        elevator.name = "Elevator";
        elevator.Parent = transform;
        elevator.Position = Vector3.zero;

        UpdateScroll();
    }

    protected override void OnSizeChanged()
    {
        UpdateScroll();
    }

    /// <summary>
    /// Places the content for the current scroll.
    /// </summary>
    protected virtual void UpdateScroll()
    {
        if (elevator == null)
        {
            return;
        }

        controls.RemoveAll(control => control.Key == null);
        foreach (var control in controls)
        {
            control.Key.Y = control.Value - Scroll;
            control.Key.Visible = control.Key.Bottom > 0 && control.Key.Y < Height;
            control.Key.SetClipBounds(WorldBounds);
        }

        float shown = contentHeight > Height ? Height / contentHeight : 1;
        float elevatorHeight = elevatorSize.y > 0 ? elevatorSize.y : Height * shown;
        elevator.Bounds = new Rect(Width + elevatorOffset, progress * (Height - elevatorHeight), elevatorSize.x, elevatorHeight);
        elevator.Visible = shown < 1;
    }

    // Private Methods -----------------------------------------------------

    // A drag up (screen y grows) brings the lower content into view.
    private void OnDrag(Vector2 amount)
    {
        float range = contentHeight - Height;
        if (range > 0)
        {
            Progress += PixelToAbsolute(amount.y) / range;
        }
    }
}
