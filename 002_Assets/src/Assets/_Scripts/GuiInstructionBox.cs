/*
 * Shows a full-screen, tap-to-advance sequence of instruction images with captions over a dark
 * backdrop. InitializeInstructionBox displays the first image and caption directly and sets
 * imageIndex to 1. Each tap on the backdrop then replaces the image and caption with the next
 * pair. The tap after the last pair destroys the box and reports completion through onComplete
 * with true. images must not be empty, and texts needs at least as many entries as images.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class GuiInstructionBox : GuiContainer
{
    /// <summary>
    /// Index of the next pair to show, not of the one currently on screen.
    /// </summary>
    private int imageIndex;
    
    private GuiSprite instructionImage;
    private GuiLabel instructionText;
    
    // Static Methods ------------------------------------------------------
    
    public static GuiInstructionBox Create(Gui layer, SpriteSheet sheet,
        IList<string> images, IList<string> texts, Action<bool> onComplete)
    {
        GameObject boxObject = new GameObject("GuiInstructionBox");
        
        GuiInstructionBox box = boxObject.AddComponent<GuiInstructionBox>();
        box.InitializeInstructionBox(layer, sheet, images, texts, onComplete);
        
        return box;
    }
    
    // Public Methods ------------------------------------------------------

    // Protected Methods ---------------------------------------------------

    // Private Methods -----------------------------------------------------
    
    private void InitializeInstructionBox(Gui layer, SpriteSheet sheet,
        IList<string> images, IList<string> texts, Action<bool> onComplete)
    {
        InitializeGuiObject(layer, true);
        
        name = "InstructionBox";
        
        GuiSprite background = CreateSprite(true, Global.Instance.GuiSpriteSheet, "white");
        background.Bounds = background.RelativeToAbsolute(Rect.MinMaxRect(0.0f, 0.0f, 1.0f, 1.0f));
        background.Color = new Color(0.0f, 0.0f, 0.0f, 0.90f);
        background.TouchTap += () => {
            
            // With three images, the first is shown at creation, the first two taps show the
            // second and third, and the third tap closes the box.
            if (imageIndex < images.Count)
            {
                if (instructionImage != null)
                {
                    // The old image and caption are destroyed before new ones are created, so only
                    // one pair exists at a time.
                    Destroy(instructionImage.gameObject);
                }
                
                if (instructionText != null)
                {
                    Destroy(instructionText.gameObject);
                }
                
                instructionImage = CreateSprite(false, sheet, images[imageIndex]);
                // Fits the image's original size into the backdrop inset by 10% on each side.
                instructionImage.Bounds = BoundsHelper.Fit(BoundsHelper.PaddingRelative(background.Bounds, 0.10f), instructionImage.OriginalSize, FitType.BestFit, 1.0f);
                instructionImage.Z = -0.1f;
                
                instructionText = CreateLabel(false, Global.Instance.FontNormal);
                // The caption occupies a band from 10% to 90% of the width and from 83% to 100% of
                // the height.
                instructionText.Bounds = instructionText.RelativeToAbsolute(Rect.MinMaxRect(0.10f, 0.83f, 0.9f, 1.0f));
                instructionText.HorizontalAlignment = HorizontalAlignment.Center;
                instructionText.VerticalAlignment = VerticalAlignment.Top;
                instructionText.WordWrap = true;
                instructionText.Text = texts[imageIndex];
                instructionText.FontSize = 40;
                instructionText.Z = -0.2f;
                instructionText.Localizable = true;
                // Text holds the source string; ForceLocalize replaces it with the translation for
                // the label's last language.
                instructionText.ForceLocalize();
                
                
                ++imageIndex;
            }
            else
            {
                Destroy(gameObject);
                
                SystemHelper.Run(onComplete, true);
            }
        };
        
        instructionImage = CreateSprite(false, sheet, images.First());
        imageIndex = 1;
        
        instructionImage.Bounds = BoundsHelper.Fit(BoundsHelper.PaddingRelative(background.Bounds, 0.10f), instructionImage.OriginalSize, FitType.BestFit, 1.0f);
        instructionImage.Z = -0.1f;
        
        instructionText = CreateLabel(false, Global.Instance.FontNormal);
        instructionText.Bounds = instructionText.RelativeToAbsolute(Rect.MinMaxRect(0.10f, 0.83f, 0.9f, 1.0f));
        instructionText.HorizontalAlignment = HorizontalAlignment.Center;
        instructionText.VerticalAlignment = VerticalAlignment.Top;
        instructionText.Localizable = true;
        instructionText.WordWrap = true;
        instructionText.Text = texts.First();
        instructionText.FontSize = 40;
        instructionText.Z = -0.2f;
        instructionText.ForceLocalize();
    }
}
