/*
 * Draws a resizable panel from nine sprites: fixed-size corners, edges stretched along one axis,
 * and a centre stretched along both. The image name contains a "#" that is replaced by 1 to 9 to
 * pick each piece. The pieces are stored in row-major order from the top-left. UpdateSprites
 * recomputes every piece's bounds whenever the size changes.
 */
using System.Globalization;
using UnityEngine;

public class GuiNineSlice : GuiObject
{
    private readonly Sprite[] sprites = new Sprite[9];
    
    public float Alpha
    {
        get
        {
            // Reads only the first piece; the setter keeps all nine equal.
            return sprites[0].Alpha;
        }
        set
        {
            foreach (var sprite in sprites)
            {
                sprite.Alpha = value;
            }
        }
    }
    
    public Color Color
    {
        get
        {
            return sprites[0].Color;
        }
        set
        {
            foreach (var sprite in sprites)
            {
                sprite.Color = value;
            }
        }
    }
    
    public static GuiNineSlice Create(Gui layer, bool interactive, SpriteSheet spriteSheet, string image)
    {
        var sliceObject = new GameObject("GuiNineSlice");
        
        var slice = sliceObject.AddComponent<GuiNineSlice>();
        slice.InitializeNineSlice(layer, interactive, spriteSheet, image);
        
        return slice;
    }
    
    protected override void OnSizeChanged()
    {
        UpdateSprites();
    }

    private void InitializeNineSlice(Gui layer, bool interactive, SpriteSheet spriteSheet, string image)
    {
        InitializeGuiObject(layer, interactive);
        
        for (int i = 0; i < 9; i++)
        {
            // For example, "panel#" gives "panel1" through "panel9". Invariant culture keeps the
            // digits plain.
            var currentImage = image.Replace("#", (i + 1).ToString(CultureInfo.InvariantCulture));
            
            sprites[i] = Sprite.Create(spriteSheet, currentImage, false);
            sprites[i].name = "Sprite" + i;
            sprites[i].Parent = transform;
            sprites[i].transform.localPosition = Vector3.zero;
        }
        
        UpdateSprites();
    }
    
    private void UpdateSprites()
    {
        var bounds = Bounds;
        
        // Corner sizes come from the top-left piece's width and height, the top-right width, and
        // the bottom-left height.
        var width1 = sprites[0].Width;
        var height1 = sprites[0].Height;
        
        var width3 = sprites[2].Width;
        var height3 = sprites[6].Height;
        
        var width2 = bounds.width - width1 - width3;
        var height2 = bounds.height - height1 - height3;
        
        // When the bounds are smaller than the corners, the previous layout is left unchanged.
        if (width2 < 0.0f || height2 < 0.0f)
        {
            return;
        }
        
        // With bounds of 100 by 60 and 10-unit corners, the middle column is 80 wide and the
        // middle row 40 high. The right column starts at 90 and the bottom row at 50.
        sprites[0].Bounds = new Rect(0, 0, width1, height1);
        sprites[1].Bounds = new Rect(width1, 0, width2, height1);
        sprites[2].Bounds = new Rect(width1 + width2, 0, width3, height1);
        
        sprites[3].Bounds = new Rect(0, height1, width1, height2);
        sprites[4].Bounds = new Rect(width1, height1, width2, height2);
        sprites[5].Bounds = new Rect(width1 + width2, height1, width3, height2);
        
        sprites[6].Bounds = new Rect(0, height1 + height2, width1, height3);
        sprites[7].Bounds = new Rect(width1, height1 + height2, width2, height3);
        sprites[8].Bounds = new Rect(width1 + width2, height1 + height2, width3, height3);
    }
}
