/*
 * Wraps an AnimatedSprite child in a GUI object. Create adds the component and then calls
 * InitializeAnimatedSprite, which parents the sprite at this object's origin and copies its
 * starting size. After that, size changes flow one way, from this object to the sprite, and Color
 * and animation calls pass straight through to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiAnimatedSprite : GuiObject, IHasAnimation
{
    private AnimatedSprite sprite;

    public Color Color
    {
        get { return Sprite.Color; }
        set { Sprite.Color = value; }
    }

    public override Vector2 OriginalSize
    {
        // Reports the sprite's original size and not the size currently set here.
        get { return sprite.OriginalSize; }
    }

    public AnimatedSprite Sprite
    {
        get { return sprite; }
    }

    public bool UpdateSizeWhenFrameChanged
    {
        get { return sprite.UpdateSizeWhenFrameChanged; }
        set { sprite.UpdateSizeWhenFrameChanged = value; }
    }

    public static GuiAnimatedSprite Create(Gui layer, bool interactive, SpriteSheet spriteSheet,
        List<SpriteAnimations.SpriteAnimation> animations)
    {
        var gameObject = new GameObject("GuiAnimatedSprite");
        var guiAnimatedSprite = gameObject.AddComponent<GuiAnimatedSprite>();
        guiAnimatedSprite.InitializeAnimatedSprite(layer, interactive, spriteSheet, animations);
        return guiAnimatedSprite;
    }

    protected void InitializeAnimatedSprite(Gui layer, bool interactive, SpriteSheet spriteSheet,
        List<SpriteAnimations.SpriteAnimation> animations)
    {
        InitializeGuiObject(layer, interactive);

        sprite = AnimatedSprite.Create(spriteSheet, animations, false, false);
        Sprite.name = "Sprite";
        Sprite.transform.parent = transform;
        Sprite.transform.localPosition = Vector3.zero;

        // Setting Size fires OnSizeChanged, which writes the same values back to the sprite.
        Size = new Vector2(Sprite.Width, Sprite.Height);
    }

    protected override void OnSizeChanged()
    {
        Sprite.Width = Width;
        Sprite.Height = Height;
    }

    public void ChangeAnimation(string id)
    {
        Sprite.PlayAnimation(id);
    }

    public GameObject AnimationGameObject
    {
        // Returns this GUI object and not the child sprite.
        get { return gameObject; }
    }

    public string GetCurrentAnimationId()
    {
        var animation = Sprite.GetCurrentAnimation();
        // Null when the sprite has no current animation.
        return animation != null ? animation.Id : null;
    }
}
