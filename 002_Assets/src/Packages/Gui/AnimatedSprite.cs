using System.Collections;
using System.Collections.Generic;
using SpriteAnimations;
using UnityEngine;

/// <summary>
/// A quad playing sprite animations: each frame shows an image of the sprite sheet, and a
/// SpriteAnimator moves through the frames as the game time goes. It hangs down and right from
/// its position (X, Y with y down, in its parent's units); Width and Height are its size before
/// Scale. A localizable animation shows "&lt;image&gt;_&lt;language&gt;" where the sheet has it.
/// </summary>
public class AnimatedSprite : MonoBehaviour
{
    private readonly SpriteAnimator animator = new SpriteAnimator();
    private List<SpriteAnimation> animations;
    private BoxCollider boxCollider;
    private SpriteInfo frame;
    private bool interactive;
    private bool localizable;
    private MeshRenderer meshRenderer;
    private float scale = 1;
    private SpriteSheet spriteSheet;
    private Vector2 size;
    private bool updateSizeWhenFrameChanged = true;
    private bool visible = true;

    public Color Color { get; set; }

    public float Height
    {
        get { return size.y; }
        set { size.y = value; UpdateCollider(); }
    }

    /// <summary>
    /// Whether taps reach the sprite (while it is visible).
    /// </summary>
    public bool Interactive
    {
        get { return interactive; }
        set { interactive = value; UpdateCollider(); }
    }

    /// <summary>
    /// The size of the image of the current frame.
    /// </summary>
    public Vector2 OriginalSize
    {
        get { return frame != null ? frame.Size : Vector2.zero; }
    }

    public float Scale
    {
        get { return scale; }
        set { scale = value; UpdateCollider(); }
    }

    public float ScaledHeight
    {
        get { return size.y * scale; }
    }

    public float ScaledWidth
    {
        get { return size.x * scale; }
    }

    /// <summary>
    /// Whether the sprite takes the size of each new frame's image.
    /// </summary>
    public bool UpdateSizeWhenFrameChanged
    {
        get { return updateSizeWhenFrameChanged; }
        set { updateSizeWhenFrameChanged = value; }
    }

    public bool Visible
    {
        get { return visible; }
        set
        {
            visible = value;
            meshRenderer.enabled = value;
            UpdateCollider();
        }
    }

    public float Width
    {
        get { return size.x; }
        set { size.x = value; UpdateCollider(); }
    }

    public float X
    {
        get { return transform.localPosition.x; }
        set { transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z); }
    }

    public float Y
    {
        get { return -transform.localPosition.y; }
        set { transform.localPosition = new Vector3(transform.localPosition.x, -value, transform.localPosition.z); }
    }

    // Static Methods ------------------------------------------------------

    /// <summary>
    /// Adds an animated sprite to the game object, playing the first animation.
    /// </summary>
    public static AnimatedSprite Create(GameObject host, SpriteSheet spriteSheet, List<SpriteAnimation> animations,
        bool interactive, bool localizable)
    {
        var sprite = host.AddComponent<AnimatedSprite>();
        sprite.meshRenderer = host.AddComponent<MeshRenderer>();
        sprite.spriteSheet = spriteSheet;
        sprite.animations = animations;
        sprite.localizable = localizable;
        sprite.Color = Color.white;
        sprite.animator.FrameChanged = sprite.OnFrameChanged;
        sprite.Interactive = interactive;

        if (animations.Count > 0)
        {
            sprite.PlayAnimation(animations[0]);
        }

        return sprite;
    }

    public static AnimatedSprite Create(SpriteSheet spriteSheet, List<SpriteAnimation> animations, bool interactive,
        bool localizable)
    {
        return Create(new GameObject("AnimatedSprite"), spriteSheet, animations, interactive, localizable);
    }

    // Public Methods ------------------------------------------------------

    public SpriteAnimation GetAnimation(string id)
    {
        return animations.Find(animation => animation.Id == id);
    }

    public SpriteAnimation GetCurrentAnimation()
    {
        return animator.Animation;
    }

    /// <summary>
    /// Plays the animation of that id from its start (an unknown id changes nothing).
    /// </summary>
    public void PlayAnimation(string id)
    {
        SpriteAnimation animation = GetAnimation(id);
        if (animation != null)
        {
            PlayAnimation(animation);
        }
    }

    public void PlayAnimation(SpriteAnimation animation)
    {
        animator.Play(animation);
    }

    /// <summary>
    /// Waits (in a coroutine) until the animation stops by itself, as one played once does.
    /// </summary>
    public IEnumerator WaitForAnimationEnd()
    {
        while (animator.IsPlaying)
        {
            yield return null;
        }
    }

    // Private Methods -----------------------------------------------------

    private void OnFrameChanged()
    {
        string image = animator.Animation.Frames[animator.Current].Image;
        Global global = MonoSingleton<Global>.InstanceWithoutCreate;
        if (localizable && global != null && spriteSheet.HasSpriteInfo(image + "_" + global.Language))
        {
            image += "_" + global.Language;
        }

        frame = spriteSheet.GetSpriteInfo(image);
        if (UpdateSizeWhenFrameChanged)
        {
            size = frame.Size;
            UpdateCollider();
        }
    }

    private void Update()
    {
        animator.Update(Time.deltaTime);
    }

    // The collider covers the scaled quad while the sprite is interactive and visible.
    private void UpdateCollider()
    {
        bool needed = interactive && visible;
        if (needed && boxCollider == null)
        {
            boxCollider = gameObject.AddComponent<BoxCollider>();
        }
        else if (!needed && boxCollider != null)
        {
            Destroy(boxCollider);
            boxCollider = null;
        }

        if (boxCollider != null)
        {
            boxCollider.center = new Vector3(ScaledWidth / 2, -ScaledHeight / 2, 0);
            boxCollider.size = new Vector3(ScaledWidth, ScaledHeight, 0);
        }
    }
}
