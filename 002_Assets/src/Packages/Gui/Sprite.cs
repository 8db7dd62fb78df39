using UnityEngine;

/// <summary>
/// A quad showing one image of a sprite sheet (or a whole texture), tinted by a colour. It hangs
/// down and right from its position (y down is world -y) and has its own width and height, in
/// the units of its parent; by default the image's size in the sheet.
/// </summary>
public class Sprite : MonoBehaviour
{
    private BoxCollider boxCollider;
    private Color color = Color.white;
    private float height;
    private SpriteInfo info;
    private Texture2D texture;
    private float width;

    public float Alpha
    {
        get { return color.a; }
        set { color = new Color(color.r, color.g, color.b, value); }
    }

    public Rect Bounds
    {
        get { return new Rect(transform.localPosition.x, -transform.localPosition.y, width, height); }
        set
        {
            transform.localPosition = new Vector3(value.x, -value.y, transform.localPosition.z);
            width = value.width;
            height = value.height;
            UpdateCollider();
        }
    }

    public Color Color
    {
        get { return color; }
        set { color = value; }
    }

    public float Height
    {
        get { return height; }
        set
        {
            height = value;
            UpdateCollider();
        }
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
    public Vector2 OriginalSize
    {
        get { return info != null ? info.Size : texture != null ? new Vector2(texture.width, texture.height) : Vector2.zero; }
    }

    public Transform Parent
    {
        set { transform.parent = value; }
    }

    public float Width
    {
        get { return width; }
        set
        {
            width = value;
            UpdateCollider();
        }
    }

    public float Z
    {
        set { transform.SetLocalPositionZ(value); }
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
        sprite.Width = sprite.OriginalSize.x;
        sprite.Height = sprite.OriginalSize.y;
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
            width = spriteInfo.Size.x;
            height = spriteInfo.Size.y;
            UpdateCollider();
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
        if (interactive)
        {
            sprite.boxCollider = sprite.gameObject.AddComponent<BoxCollider>();
        }
        return sprite;
    }

    private void UpdateCollider()
    {
        if (boxCollider != null)
        {
            boxCollider.center = new Vector3(width / 2, -height / 2, 0);
            boxCollider.size = new Vector3(width, height, 0);
        }
    }
}
