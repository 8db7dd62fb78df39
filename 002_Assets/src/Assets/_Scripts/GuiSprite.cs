using UnityEngine;

/// <summary>
/// A GUI object showing one image, from a sprite sheet or a whole texture, stretched to its bounds.
/// A localizable sheet image shows its "&lt;image&gt;_&lt;language&gt;" variant when the sheet has one.
/// </summary>
public class GuiSprite : GuiObject
{
    private Sprite sprite;
    private SpriteSheet spriteSheet;
    private string image;

    public float Alpha
    {
        get { return sprite.Alpha; }
        set { sprite.Alpha = value; }
    }

    public Color Color
    {
        get { return sprite.Color; }
        set { sprite.Color = value; }
    }

    public override Vector2 OriginalSize
    {
        get { return sprite.OriginalSize; }
    }

    public Sprite Sprite
    {
        get { return sprite; }
    }

    // Static Methods ------------------------------------------------------

    public static GuiSprite Create(Gui layer, bool interactive, SpriteSheet spriteSheet, string image)
    {
        GameObject spriteObject = new GameObject("GuiSprite");

        GuiSprite guiSprite = spriteObject.AddComponent<GuiSprite>();
        guiSprite.InitializeGuiSprite(layer, interactive, spriteSheet, image);

        return guiSprite;
    }

    public static GuiSprite Create(Gui layer, bool interactive, Texture2D texture)
    {
        GameObject spriteObject = new GameObject("GuiSprite");

        GuiSprite guiSprite = spriteObject.AddComponent<GuiSprite>();
        guiSprite.InitializeGuiObject(layer, interactive);
        guiSprite.AttachSprite(Sprite.Create(texture, false));

        return guiSprite;
    }

    // Public Methods ------------------------------------------------------

    public override void Localize(string language)
    {
        base.Localize(language);

        if (spriteSheet != null)
        {
            string localized = image + "_" + language;
            sprite.SetSprite(spriteSheet.GetSpriteInfo(spriteSheet.HasSpriteInfo(localized) ? localized : image));
        }
    }

    /// <summary>
    /// Shows a whole texture instead (none: keeps the current image); with <paramref name="resize"/>
    /// the object takes the texture's size.
    /// </summary>
    public void SetTexture(Texture2D texture, bool resize = false)
    {
        if (texture == null)
        {
            return;
        }

        spriteSheet = null;
        sprite.SetTexture(texture);

        if (resize)
        {
            Size = OriginalSize;
        }
    }

    // Protected Methods ---------------------------------------------------

    protected void InitializeGuiSprite(Gui layer, bool interactive, SpriteSheet spriteSheet, string image)
    {
        InitializeGuiObject(layer, interactive);

        this.spriteSheet = spriteSheet;
        this.image = image;

        AttachSprite(Sprite.Create(spriteSheet, image, false));
    }

    protected override void OnSizeChanged()
    {
        sprite.Width = Width;
        sprite.Height = Height;
    }

    // Private Methods -----------------------------------------------------

    private void AttachSprite(Sprite child)
    {
        sprite = child;
        sprite.name = "Sprite";
        sprite.Parent = transform;
        sprite.transform.localPosition = Vector3.zero;

        Size = sprite.OriginalSize;
    }
}
