/*
 * Shows a two-state sprite button whose on and off frames come from one sprite sheet. Create
 * builds the GameObject, and InitializeGuiButton records both sprite names and their default
 * frames. Localize later swaps in language-specific frames when the sheet has them. Toggled is the
 * single point that pushes the chosen frame to Sprite. The touch overrides set Toggled according
 * to Mode before letting the base class raise its events.
 */
using UnityEngine;

public class GuiButton : GuiSprite
{
    private SpriteInfo spriteInfoOff;
    private SpriteInfo spriteInfoOn;
    
    private bool toggled;
    
    private string spriteNameOn;
    private string spriteNameOff;
    
    private SpriteSheet spriteSheet;
    
    /// <summary>
    /// Frames captured at initialization. Localize falls back to them when a language has no
    /// variant of its own, so switching to such a language does not keep a stale localized frame.
    /// </summary>
    private SpriteInfo defaultSpriteInfoOff;
    private SpriteInfo defaultSpriteInfoOn;
    
    public override void Localize(string language)
    {
        base.Localize(language);
        
        // Looks up a suffixed name: for example, spriteNameOff "play" with language "de" is looked
        // up as "play_de".
        if (spriteSheet.HasSpriteInfo(spriteNameOff + "_" + language))
        {
            spriteInfoOff = spriteSheet.GetSpriteInfo(spriteNameOff + "_" + language);
        }
        else
        {
            spriteInfoOff = defaultSpriteInfoOff;
        }
        
        if (spriteSheet.HasSpriteInfo(spriteNameOn + "_" + language))
        {
            spriteInfoOn = spriteSheet.GetSpriteInfo(spriteNameOn + "_" + language);
        }
        else
        {
            spriteInfoOn = defaultSpriteInfoOn;
        }
        
        // Reassigning the current state reruns the setter, so the newly picked frame is shown at
        // once.
        Toggled = Toggled;
    }
    
    public ButtonMode Mode { get; set; }
    
    public bool Toggled
    {
        get
        {
            return toggled;
        }
        set
        {
            toggled = value;
            
            Sprite.SetSprite(toggled ? spriteInfoOn : spriteInfoOff, false);
        }
    }
    
    // Static Methods ------------------------------------------------------
    
    public static GuiButton Create(Gui layer, bool interactive, SpriteSheet spriteSheet, string spriteName, string spriteNameOn)
    {
        GameObject buttonObject = new GameObject("GuiButton");
        
        GuiButton button = buttonObject.AddComponent<GuiButton>();
        button.InitializeGuiButton(layer, interactive, spriteSheet, spriteName, spriteNameOn);
        
        return button;
    }
    
    // Public Methods ------------------------------------------------------
    
    public override void OnTouchCancel()
    {
        if (Mode == ButtonMode.Press)
        {
            Toggled = false;
        }
       
        base.OnTouchCancel();
    }
    
    /// <summary>
    /// Press mode shows the on frame only while the button is held, and Toggle mode flips it on
    /// each press. Any other mode, such as Manual, leaves Toggled entirely to calling code.
    /// </summary>
    public override void OnTouchPress()
    {
        if (Mode == ButtonMode.Press)
        {
            Toggled = true;
        }
        else if (Mode == ButtonMode.Toggle)
        {
            Toggled = !Toggled;
        }
        
        base.OnTouchPress();
    }
    
    public override void OnTouchRelease()
    {
        if (Mode == ButtonMode.Press)
        {
            Toggled = false;
        }
        
        base.OnTouchRelease();
    }

    // Protected Methods ---------------------------------------------------

    // Private Methods -----------------------------------------------------
    
    private void InitializeGuiButton(Gui layer, bool needsCollider, SpriteSheet spriteSheet, string spriteNameOff, string spriteNameOn)
    {
        InitializeGuiSprite(layer, needsCollider, spriteSheet, spriteNameOff);
        
        this.spriteSheet = spriteSheet;
        this.spriteNameOff = spriteNameOff;
        this.spriteNameOn = spriteNameOn;
        
        spriteInfoOff = spriteSheet.GetSpriteInfo(spriteNameOff);
        spriteInfoOn = spriteSheet.GetSpriteInfo(spriteNameOn);
        
        defaultSpriteInfoOff = spriteInfoOff;
        defaultSpriteInfoOn = spriteInfoOn;
        
        Size = new Vector2(Sprite.Width, Sprite.Height);
    }
}
