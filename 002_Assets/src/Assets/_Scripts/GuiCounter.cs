/*
 * Lays out a horizontal row of identical buttons with one of them toggled on. InitializeCounter
 * creates maxCount buttons in Manual mode, so touches never change their state themselves; taps
 * instead raise ButtonClicked with the button's index. Count hides the surplus buttons and
 * re-centres the row. Current chooses which button is toggled on.
 */
using System;
using UnityEngine;

public class GuiCounter : GuiContainer
{
    private GuiButton[] buttons;
    
    private int count;
    private int current;
    
    public event Action<int> ButtonClicked;
    
    public int Count
    {
        get
        {
            return count;
        }
        set
        {
            count = Mathf.Min(value, buttons.Length);
            
            UpdateCount();
            UpdateToggled();
        }
    }
    public int Current
    {
        get
        {
            return current;
        }
        set
        {
            if (current != value)
            {
                // Clamped to the visible range, so with Count 3 a value of 7 becomes 2.
                current = Mathf.Clamp(value, 0, count - 1);
                
                UpdateToggled();
            }
        }
    }
    
    // Static Methods ------------------------------------------------------
    
    public static GuiCounter Create(Gui layer, bool interactive, SpriteSheet spriteSheet,
        string imageOff, string imageOn, int maxCount)
    {
        GameObject counterObject = new GameObject("GuiCounter");
        
        GuiCounter counter = counterObject.AddComponent<GuiCounter>();
        counter.InitializeCounter(layer, interactive, spriteSheet, imageOff, imageOn, maxCount);
        
        return counter;
    }
    
    // Public Methods ------------------------------------------------------

    // Protected Methods ---------------------------------------------------
    
    protected override void OnSizeChanged()
    {
    }

    // Private Methods -----------------------------------------------------
    
    private void InitializeCounter(Gui layer, bool interactive, SpriteSheet spriteSheet,
        string imageOff, string imageOn, int maxCount)
    {
        InitializeGuiObject(layer, interactive);
        
        buttons = new GuiButton[maxCount];
        
        for (int i = 0; i < maxCount; i++)
        {
            buttons[i] = CreateButton(interactive, spriteSheet, imageOff, imageOn);
            buttons[i].Mode = ButtonMode.Manual;

            if (interactive)
            {
                // Copies the loop index so each handler reports its own button rather than the
                // value the loop variable ends with.
                int currentIndex = i;
                buttons[i].TouchTap += () => SystemHelper.Run(ButtonClicked, currentIndex);
            }
        }
        
        Count = maxCount;
    }

    private void UpdateCount()
    {
        float buttonSpacing = 15;
        // Reads buttons[0], so maxCount must be at least one.
        float buttonSize = buttons[0].Width;
        
        // Worked example: three visible buttons 40 wide give 3 * 55 - 15 = 150, so start is 75 and
        // the X values are -75, -20 and 35. The row then spans -75 to 75 around the container
        // origin. Hidden buttons still get positions continuing past the row.
        float totalWidth = Count * (buttonSpacing + buttonSize) - buttonSpacing;
        
        float start = totalWidth / 2.0f;
        
        for (int i = 0; i != buttons.Length; i++)
        {
            buttons[i].Visible = i < count;
            buttons[i].X = i * (buttonSpacing + buttonSize) - start;
        }
    }
    
    private void UpdateToggled()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].Toggled = i == current;
        }
    }
}
