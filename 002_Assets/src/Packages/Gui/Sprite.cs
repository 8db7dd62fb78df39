using UnityEngine;

/// <summary>
/// A quad showing one image of a sprite sheet (or a whole texture), tinted by a colour: a box
/// (see MonoBox) sized by default as the image in the sheet.
/// </summary>
public class Sprite : MonoBox
{
    private Color color = Color.white;
    private SpriteInfo info;
    private Texture2D texture;

    public float Alpha
    {
        get { return color.a; }
        set { color = new Color(color.r, color.g, color.b, value); }
    }

    public Color Color
    {
        get { return color; }
        set { color = value; }
    }

    /// <summary>
    /// The name of the image shown: the sprite's name in its sheet, or the texture's.
    /// </summary>
    public string SpriteName
    {
        get { return info != null ? info.Name : texture != null ? texture.name : null; }
    }

    /// <summary>
    /// The image's own size: its rectangle in the sheet, or the texture's size.
    /// </summary>
    public override Vector2 OriginalSize
    {
        get { return info != null ? info.Size : texture != null ? new Vector2(texture.width, texture.height) : Vector2.zero; }
    }

    // Static Methods ------------------------------------------------------

    public static Sprite Create(SpriteSheet spriteSheet, string image, bool interactive)
    {
        Sprite sprite = Create(interactive);
        sprite.SetSprite(spriteSheet.GetSpriteInfo(image), true);
        return sprite;
    }

    public static Sprite Create(Texture2D texture, bool interactive)
    {
        Sprite sprite = Create(interactive);
        sprite.SetTexture(texture);
        sprite.Size = sprite.OriginalSize;
        return sprite;
    }

    // Public Methods ------------------------------------------------------

    /// <summary>
    /// Shows another image of a sheet; with <paramref name="resize"/> the sprite takes its size.
    /// </summary>
    public void SetSprite(SpriteInfo spriteInfo, bool resize = false)
    {
        info = spriteInfo;
        texture = spriteInfo.Texture;

        if (resize)
        {
            Size = spriteInfo.Size;
        }
    }

    public void SetSprite(SpriteSheet spriteSheet, string image)
    {
        SetSprite(spriteSheet.GetSpriteInfo(image));
    }

    public void SetTexture(Texture2D wholeTexture)
    {
        info = null;
        texture = wholeTexture;
    }

    // Private Methods -----------------------------------------------------

    private static Sprite Create(bool interactive)
    {
        var sprite = new GameObject("Sprite").AddComponent<Sprite>();
        sprite.Interactive = interactive;
        return sprite;
    }
}
