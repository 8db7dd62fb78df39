// A sprite sheet is an image (a PNG under Resources, read as a Texture2D) and a text layout of
// the same name (read as a TextAsset), one sprite a line:
//
//     name x y width height
//
// in pixels of the image, x and y from its top-left corner. The name may hold any characters
// but spaces. Empty lines and lines starting with '#' are skipped.
// An image too large for one sprite is sliced: its parts are the sprites "name_x_y" (column x,
// row y, from 0), and the sheet has no sprite called "name" itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// One image of a sprite sheet: its name, its rectangle in the sheet's texture (pixels, from the
/// top-left) and that texture.
/// </summary>
public class SpriteInfo
{
    public SpriteInfo(string name, Rect rect, Texture2D texture)
    {
        Name = name;
        Rect = rect;
        Texture = texture;
    }

    public string Name { get; private set; }

    public Rect Rect { get; private set; }

    public Vector2 Size
    {
        get { return new Vector2(Rect.width, Rect.height); }
    }

    public Texture2D Texture { get; private set; }
}

/// <summary>
/// The images of one texture, by name.
/// </summary>
public class SpriteSheet : IDisposable
{
    private readonly Dictionary<string, SpriteInfo> sprites = new Dictionary<string, SpriteInfo>();

    private SpriteSheet(Texture2D texture)
    {
        Texture = texture;
    }

    public Texture2D Texture { get; private set; }

    /// <summary>
    /// Loads the sheet at a Resources path (the image and the layout share it).
    /// </summary>
    public static SpriteSheet Load(string path)
    {
        var layout = Resources.Load<TextAsset>(path);
        if (layout == null)
        {
            throw new FileNotFoundException("No sprite sheet layout in the resources: " + path);
        }
        return Load(Resources.Load<Texture2D>(path), layout.text);
    }

    public static SpriteSheet Load(Texture2D texture, string layout)
    {
        var sheet = new SpriteSheet(texture);

        foreach (string line in layout.SplitNewLines())
        {
            string[] fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length == 0 || fields[0].StartsWith("#"))
            {
                continue;
            }
            if (fields.Length != 5)
            {
                throw new FormatException("A sprite sheet line is \"name x y width height\": " + line);
            }

            var rect = new Rect(Parse(fields[1]), Parse(fields[2]), Parse(fields[3]), Parse(fields[4]));
            sheet.sprites[fields[0]] = new SpriteInfo(fields[0], rect, texture);
        }

        return sheet;
    }

    public void Dispose()
    {
        sprites.Clear();
        Texture = null;
    }

    public string GetSliceName(string image, int x, int y)
    {
        return image + "_" + x.ToString(CultureInfo.InvariantCulture) + "_" + y.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The sprite of the given name. A name given with an image file's extension ("white.png")
    /// finds the sprite named without it.
    /// </summary>
    public SpriteInfo GetSpriteInfo(string name)
    {
        SpriteInfo info;
        if (sprites.TryGetValue(name, out info) || sprites.TryGetValue(Path.GetFileNameWithoutExtension(name), out info))
        {
            return info;
        }
        throw new KeyNotFoundException("No sprite \"" + name + "\" in the sprite sheet " + (Texture != null ? Texture.name : null));
    }

    public bool HasSpriteInfo(string name)
    {
        return sprites.ContainsKey(name);
    }

    /// <summary>
    /// Whether the image is sliced, and into how many columns and rows.
    /// </summary>
    public bool IsSliced(string image, out int cols, out int rows)
    {
        cols = 0;
        rows = 0;

        while (HasSpriteInfo(GetSliceName(image, cols, 0)))
        {
            cols++;
        }
        while (HasSpriteInfo(GetSliceName(image, 0, rows)))
        {
            rows++;
        }

        return !HasSpriteInfo(image) && cols > 0;
    }

    private static float Parse(string field)
    {
        return float.Parse(field, CultureInfo.InvariantCulture);
    }
}
