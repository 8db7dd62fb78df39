/*
 * Builds a modal yes/no dialog over the whole layer. InitializeMessageBox stacks three layers: a
 * transparent full-layer tap catcher, a dark panel for the message, and two dark cells for the
 * buttons. The panel and cells are carved from the centre of the screen. Each tap handler destroys
 * the dialog and then calls onComplete, passing true only for the yes label. The yes and no
 * captions default to "YES" and "NO" and, like the message, pass through localization.
 */
using System;
using UnityEngine;

public class GuiMessageBox : GuiContainer
{
    // Static Methods ------------------------------------------------------
    
    public static GuiMessageBox Create(Gui layer, SpriteSheet sheet, SpriteFont font,
        string message, Action<bool> onComplete, string yes="YES", string no="NO")
    {
        GameObject messageBoxObject = new GameObject("GuiMessageBox");
        
        GuiMessageBox messageBox = messageBoxObject.AddComponent<GuiMessageBox>();
        // Marks the dialog container itself as localizable; its labels are flagged separately
        // below.
        messageBox.Localizable = true;
        messageBox.InitializeMessageBox(layer, sheet, font, message, onComplete, yes, no);
        
        return messageBox;
    }
    
    // Public Methods ------------------------------------------------------

    // Protected Methods ---------------------------------------------------

    // Private Methods -----------------------------------------------------
    
    private void InitializeMessageBox(Gui layer, SpriteSheet sheet, SpriteFont font,
        string message, Action<bool> onComplete, string yes="YES", string no="NO")
    {
        InitializeGuiObject(layer, true);
        
        name = "MessageBox";
        
        // Alpha 0 keeps this area invisible, while its collider still takes taps; those taps close
        // the dialog as a no.
        GuiSprite captureArea = CreateSprite(true, sheet, "white");
        captureArea.Bounds = captureArea.RelativeToAbsolute(Rect.MinMaxRect(0.0f, 0.0f, 1.0f, 1.0f));
        captureArea.Color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        captureArea.TouchTap += () => {
            Destroy(gameObject);
            SystemHelper.Run(onComplete, false);
        };

        // Central region from 25% to 75% on both axes, from which the message panel and both
        // button cells are cut.
        Rect messageBoxRect = captureArea.RelativeToAbsolute(Rect.MinMaxRect(0.25f, 0.25f, 0.75f, 0.75f));
        
        GuiSprite messageBoxBackground = CreateSprite(false, sheet, "white");
        messageBoxBackground.Z = -0.1f;
        messageBoxBackground.Bounds = BoundsHelper.Padding(
            BoundsHelper.PaddingRelative(
                messageBoxRect, 0, 0, 0, 0.2f
            ),
            2
        );
        messageBoxBackground.Color = new Color(0.0f, 0.0f, 0.0f, 0.95f);
        
        GuiSprite yesButtonBackground = CreateSprite(false, sheet, "white");
        yesButtonBackground.Z = -0.1f;
        // The yes and no cells differ only in which of the first two padding fractions is 0.5,
        // which places them in opposite halves.
        yesButtonBackground.Bounds = BoundsHelper.Padding(
            BoundsHelper.PaddingRelative(
                messageBoxRect, 0, 0.5f, 0.8f, 0
            ),
            2
        );
        yesButtonBackground.Color = new Color(0.0f, 0.0f, 0.0f, 0.95f);
        
        GuiSprite noButtonBackground = CreateSprite(false, sheet, "white");
        noButtonBackground.Z = -0.1f;
        noButtonBackground.Bounds = BoundsHelper.Padding(
            BoundsHelper.PaddingRelative(
                messageBoxRect, 0.5f, 0, 0.8f, 0
            ),
            2
        );
        noButtonBackground.Color = new Color(0.0f, 0.0f, 0.0f, 0.95f);
        
        GuiLabel yesButtonLabel = CreateLabel(true, font);
        yesButtonLabel.Bounds = yesButtonBackground.Bounds;
        // Font scales with the cell: a 50-unit-high cell gives font 20, and the message then uses
        // 1.5 times that, 30.
        yesButtonLabel.FontSize = yesButtonLabel.Height * 0.4f;
        yesButtonLabel.HorizontalAlignment = HorizontalAlignment.Center;
        yesButtonLabel.VerticalAlignment = VerticalAlignment.Middle;
        yesButtonLabel.Text = yes;
        yesButtonLabel.Localizable = true;
        yesButtonLabel.ForceLocalize();
        yesButtonLabel.Z = -0.2f;
        yesButtonLabel.TouchTap += () => {
            // Unity defers Destroy to the end of the frame, so the callback still runs while the
            // dialog is in place.
            Destroy(gameObject);
            SystemHelper.Run(onComplete, true);
        };
        
        GuiLabel noButtonLabel = CreateLabel(true, font);
        noButtonLabel.Bounds = noButtonBackground.Bounds;
        noButtonLabel.FontSize = noButtonLabel.Height * 0.4f;
        noButtonLabel.HorizontalAlignment = HorizontalAlignment.Center;
        noButtonLabel.VerticalAlignment = VerticalAlignment.Middle;
        noButtonLabel.Text = no;
        noButtonLabel.Localizable = true;
        noButtonLabel.ForceLocalize();
        noButtonLabel.Z = -0.2f;
        noButtonLabel.TouchTap += () => {
            Destroy(gameObject);
            SystemHelper.Run(onComplete, false);
        };
        
        GuiLabel messageBoxLabel = CreateLabel(true, font);
        // The message is inset 10% inside its panel and word-wrapped so longer text stays within
        // it.
        messageBoxLabel.Bounds = BoundsHelper.PaddingRelative(messageBoxBackground.Bounds, 0.1f);
        messageBoxLabel.FontSize = noButtonLabel.FontSize * 1.5f;
        messageBoxLabel.WordWrap = true;
        messageBoxLabel.HorizontalAlignment = HorizontalAlignment.Center;
        messageBoxLabel.VerticalAlignment = VerticalAlignment.Middle;
        messageBoxLabel.Text = message;
        messageBoxLabel.Z = -0.2f;
        messageBoxLabel.Localizable = true;
        messageBoxLabel.ForceLocalize();
    }
}
