/*
 * Base for GUI elements. It binds each element to a Gui layer, parents it under that layer's
 * transform, and optionally adds a collider for touch. Touch callbacks go through virtual On
 * methods, which subclasses extend before the matching events are raised. Clip-rectangle changes
 * reach subclasses through OnClipRectChanged. InitializeGuiObject must run before the coordinate
 * helpers are used, since they go through the layer.
 */
using System;
using UnityEngine;

public abstract class GuiObject : MonoBox, InputHandler
{
    private bool autoUpdateClipBounds = true;
    
    private bool clipToBounds;
    private Gui gui;
    
    /// <summary>
    /// Raised by Localize. The shown overrides call the base first, so listeners run before the
    /// subclass has applied the new language.
    /// </summary>
    public event Action<string> OnLocalized;
    public event Action TouchCancel;
    public event Action<Vector2> TouchDrag;
    public event Action TouchPress;
    public event Action TouchRelease;
    public event Action TouchTap;
    
    public bool Localizable { get; set; }
    
    public virtual void Localize(string language)
    {
        SystemHelper.Run(OnLocalized, language);
    }
    
    public bool AutoUpdateClipBounds
    {
        get
        {
            return autoUpdateClipBounds;
        }
        set
        {
            autoUpdateClipBounds = value;
        }
    }
    
    public bool ClipToBounds
    {
        get
        {
            return clipToBounds;
        }
        set
        {
            clipToBounds = value;
            // Notifies subclasses with the current world bounds whether clipping is being turned
            // on or off.
            OnClipRectChanged(WorldBounds);
        }
    }
    
    public Gui Gui
    {
        get
        {
            return gui;
        }
    }
    
    public Rect RelativeBounds
    {
        get
        {
            return AbsoluteToRelative(Bounds);
        }
        set
        {
            Bounds = RelativeToAbsolute(value);
        }
    }
    
    public object Tag { get; set; }
    
    // Public Methods ------------------------------------------------------
    
    public Rect AbsoluteToRelative(Rect value)
    {
        return Gui.AbsoluteToRelative(value);
    }
    
    public virtual void OnClipRectChanged(Rect? rect) { }
    
    public virtual void OnTouchCancel() { SystemHelper.Run(TouchCancel); }
    
    public virtual void OnTouchDrag(Vector2 amount) { SystemHelper.Run(TouchDrag, amount); }
    
    public virtual void OnTouchPress() { SystemHelper.Run(TouchPress); }
    
    public virtual void OnTouchRelease() { SystemHelper.Run(TouchRelease); }
    
    public virtual void OnTouchTap() { SystemHelper.Run(TouchTap); }
    
    /// <summary>
    /// Enter and leave notifications are accepted and ignored.
    /// </summary>
    public void OnTouchEnter() { }
    
    public void OnTouchLeave() { }
    
    public Rect RelativeToAbsolute(Rect value)
    {
        return Gui.RelativeToAbsolute(value);
    }
    
    public Vector2 RelativeToAbsolute(Vector2 value)
    {
        return Gui.RelativeToAbsolute(value);
    }
    
    public void SetClipBounds(Rect worldBounds)
    {
        OnClipRectChanged(worldBounds);
    }
    
    // Protected Methods ---------------------------------------------------
    
    protected void InitializeGuiObject(Gui layer, bool needsCollider)
    {
        gui = layer;
        
        // The element starts at the layer's origin until it is given bounds.
        Parent = Gui.transform;
        Position = Vector3.zero;
        
        if (needsCollider)
        {
            CreateCollider();
        }
    }
    
    protected virtual void Update()
    {
        if (ClipToBounds && AutoUpdateClipBounds)
        {
            // Rebuilt every frame so clipping follows movement. The rect starts at the world
            // position and reaches ScaledHeight below it, matching GUI y running downward.
            OnClipRectChanged(new Rect(transform.position.x,
                                       transform.position.y - ScaledHeight,
                                       ScaledWidth,
                                       ScaledHeight));
        }
    }
}
