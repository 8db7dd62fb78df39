/*
 * Wraps a TextBox as a GUI object, forwarding appearance, layout and paging calls to it. The label
 * keeps the untranslated string given to Text. On Localize it shows that string's translation from
 * the layer's GuiTranslation and remembers the language, so ForceLocalize can reapply it later.
 * Resizing passes the new size to the TextBox and caps the font at the new height.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiLabel : GuiObject
{
    protected TextBox textBox;
    /// <summary>
    /// Source string last assigned through Text. Every translation starts from it, so localizing
    /// twice never translates already translated text.
    /// </summary>
    private string nonLocalizedString;
    private string lastLanguage = "en";
    
    public override void Localize(string language)
    {
        base.Localize(language);
        
        // Without a translation table the displayed text stays as it is, but the language is still
        // recorded.
        if (Gui.GuiTranslation != null)
        {
            textBox.Text = Gui.GuiTranslation.GetString(nonLocalizedString);
        }
        
        lastLanguage = language;
    }
    
    /// <summary>
    /// Reapplies the last language, for use right after setting Text. Before any Localize call,
    /// that language is "en".
    /// </summary>
    public void ForceLocalize()
    {
        Localize(lastLanguage);
    }
    
    public float Alpha
    {
        get
        {
            return Color.a;
        }
        set
        {
            // Color is a struct, so the alpha is changed by assigning a whole new Color built from
            // the current channels.
            Color = new Color(Color.r, Color.g, Color.b, value);
        }
    }
    
    public Color Color
    {
        get
        {
            return textBox.Color;
        }
        set
        {
            textBox.Color = value;
        }
    }
    
    public float FontSize
    {
        get
        {
            return textBox.FontSize;
        }
        set
        {
            textBox.FontSize = value;
        }
    }
    
    public HorizontalAlignment HorizontalAlignment
    {
        get
        {
            return textBox.HorizontalAlignment;
        }
        set
        {
            textBox.HorizontalAlignment = value;
        }
    }
    
    public float LineSpacing
    {
        get
        {
            return textBox.LineSpacing;
        }
        set
        {
            textBox.LineSpacing = value;
        }
    }
    
    public string Text
    {
        get
        {
            return textBox.Text;
        }
        set
        {
            // Stores the source before showing it, so a later Localize can translate it.
            nonLocalizedString = value;
            textBox.Text = value;
        }
    }
    
    public VerticalAlignment VerticalAlignment
    {
        get
        {
            return textBox.VerticalAlignment;
        }
        set
        {
            textBox.VerticalAlignment = value;
        }
    }
    
    public bool WordWrap
    {
        get
        {
            return textBox.WordWrap;
        }
        set
        {
            textBox.WordWrap = value;
        }
    }
    
    // Static Methods ------------------------------------------------------
    
    public static GuiLabel Create(Gui layer, bool needsCollider, SpriteFont font)
    {
        GameObject labelObject = new GameObject("GuiLabel");
        
        GuiLabel label = labelObject.AddComponent<GuiLabel>();
        label.InitializeLabel(layer, needsCollider, font);
        
        return label;
    }
    
    // Public Methods ------------------------------------------------------
    
    public bool AdvanceText()
    {
        return textBox.Advance();
    }
    
    public void HideText()
    {
        textBox.Hide();
    }
    
    public override void OnClipRectChanged(Rect? rect)
    {
        textBox.ClipRect = rect;
    }
    
    public void ResetColor()
    {
        textBox.ResetColor();
    }
    
    public void ShowText()
    {
        textBox.Show();
    }
    
    public List<string> WrapAndPaginate(string textToWrap)
    {
        return textBox.WrapAndPaginate(textToWrap);
    }
    
    public List<string> WrapAndPaginate(string textToWrap, out float lineHeight)
    {
        return textBox.WrapAndPaginate(textToWrap, out lineHeight);
    }

    // Protected Methods ---------------------------------------------------
    
    protected void InitializeLabel(Gui layer, bool needsCollider, SpriteFont font)
    {
        InitializeGuiObject(layer, needsCollider);
        
        // Default 200 by 100 box; OnSizeChanged replaces these dimensions once the label is given
        // a size.
        textBox = TextBox.Create(font, false);
        textBox.Width = 200.0f;
        textBox.Height = 100.0f;
        textBox.FontSize = 16.666666f;
        
        var textObject = textBox.gameObject;
        
        textObject.transform.parent = transform;
        textObject.transform.localPosition = Vector3.zero;
    }

    protected override void OnSizeChanged()
    {
        textBox.Width = Size.x;
        textBox.Height = Size.y;
        // Can only lower the font. With height 12, a 16.67 font becomes 12, and a later height of
        // 40 keeps it at 12.
        textBox.FontSize = Mathf.Min(Size.y, textBox.FontSize);
    }
}
