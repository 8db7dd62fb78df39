// A sprite font is a page image (a PNG under Resources, only drawn) holding the glyphs
// and a metrics text of the same name (read as a TextAsset) in the text form of the BMFont
// format, one record a line, as "key=value" fields:
//
//     info face="DejaVuSans" size=32
//     common lineHeight=37 base=30 scaleW=1024 scaleH=1024 pages=1
//     char id=65 x=0 y=0 width=22 height=37 xadvance=22
//
// in pixels of the page: "char" gives a character's code (id), its glyph's rectangle on the page
// and how far it moves the pen (xadvance). Other records and fields are skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The metrics of a font drawn from a page of glyphs: its line height and each character's advance.
/// </summary>
public class SpriteFont
{
    private readonly Dictionary<char, float> advances = new Dictionary<char, float>();

    public SpriteFont(string resourcePath)
    {
        var metrics = Resources.Load<TextAsset>(resourcePath);
        if (metrics == null)
        {
            throw new FileNotFoundException("No font metrics in the resources: " + resourcePath);
        }

        foreach (string line in metrics.text.SplitNewLines())
        {
            Dictionary<string, string> fields = ParseFields(line);
            if (line.StartsWith("common "))
            {
                LineHeight = Parse(fields["lineHeight"]);
            }
            else if (line.StartsWith("char "))
            {
                advances[(char) Parse(fields["id"])] = Parse(fields["xadvance"]);
            }
        }
    }

    /// <summary>
    /// The distance between two lines, in pixels of the page.
    /// </summary>
    public float LineHeight { get; private set; }

    /// <summary>
    /// How far the character moves the pen, in pixels of the page. A character the font lacks
    /// is drawn as '?'.
    /// </summary>
    public float GetAdvance(char character)
    {
        float advance;
        return advances.TryGetValue(character, out advance) || advances.TryGetValue('?', out advance) ? advance : 0;
    }

    private static float Parse(string value)
    {
        return float.Parse(value, CultureInfo.InvariantCulture);
    }

    private static Dictionary<string, string> ParseFields(string line)
    {
        var fields = new Dictionary<string, string>();
        foreach (string field in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int equals = field.IndexOf('=');
            if (equals > 0)
            {
                fields[field.Substring(0, equals)] = field.Substring(equals + 1).Trim('"');
            }
        }
        return fields;
    }
}
