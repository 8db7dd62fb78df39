/*
 * Builds a tree of GUI objects. Each Create method makes an object on this container's own layer
 * through that type's factory and passes it to Add, which parents it here; the object comes back
 * with its concrete type for further setup. Clear destroys the children, Localize walks down
 * through nested containers, and PixelToAbsolute converts a pixel size with the layer's own
 * conversion. A container and everything created from it therefore share one Gui.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A GUI object that holds others: its children are placed in its own units (their bounds are
/// relative to its top-left), move with it and hide with it. It creates its children.
/// </summary>
public class GuiContainer : GuiObject
{
    // Static Methods ------------------------------------------------------

    public static GuiContainer Create(Gui layer)
    {
        GameObject containerObject = new GameObject("GuiContainer");

        GuiContainer container = containerObject.AddComponent<GuiContainer>();
        // The container is set up on the layer it is given; CreateContainer passes this
        // container's layer, so nested containers stay on the same Gui.
        container.InitializeGuiObject(layer, false);

        return container;
    }

    // Public Methods ------------------------------------------------------

    /// <summary>
    /// Makes the object a child of this container, keeping its local position: a new object (at
    /// its layer's origin) goes to the container's top-left.
    /// </summary>
    public void Add(GuiObject child)
    {
        // The position is read before the parent changes and written back after it, so the child
        // keeps its value, now measured from this container.
        Vector3 position = child.Position;
        child.Parent = transform;
        child.Position = position;
    }

    /// <summary>
    /// Destroys everything inside the container.
    /// </summary>
    public void Clear()
    {
        // Counting up by index works because Unity's Destroy takes effect at the end of the frame.
        // childCount stays the same during the loop, and the destroyed children are still counted
        // until then.
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    public GuiAnimatedSprite CreateAnimatedSprite(bool interactive, SpriteSheet spriteSheet, List<SpriteAnimations.SpriteAnimation> animations)
    {
        // Each creator builds on this container's layer (Gui) and adopts the result, so the caller
        // gets a child already parented here.
        return Adopt(GuiAnimatedSprite.Create(Gui, interactive, spriteSheet, animations));
    }

    public GuiButton CreateButton(bool interactive, SpriteSheet spriteSheet, string spriteName, string spriteNameOn)
    {
        return Adopt(GuiButton.Create(Gui, interactive, spriteSheet, spriteName, spriteNameOn));
    }

    public GuiContainer CreateContainer()
    {
        return Adopt(Create(Gui));
    }

    public GuiCounter CreateCounter(bool interactive, SpriteSheet spriteSheet, string imageOff, string imageOn, int maxCount)
    {
        return Adopt(GuiCounter.Create(Gui, interactive, spriteSheet, imageOff, imageOn, maxCount));
    }

    public GuiInstructionBox CreateInstructionBox(SpriteSheet sheet, IList<string> images, IList<string> texts,
        Action<bool> onComplete, float z = 0)
    {
        GuiInstructionBox box = Adopt(GuiInstructionBox.Create(Gui, sheet, images, texts, onComplete));
        // The depth is set after adoption, once the box is a child of this container; the default
        // is 0.
        box.Z = z;
        return box;
    }

    public GuiLabel CreateLabel(bool interactive, SpriteFont font)
    {
        return Adopt(GuiLabel.Create(Gui, interactive, font));
    }

    public GuiLine CreateLine()
    {
        return Adopt(GuiLine.Create(Gui));
    }

    public GuiMessageBox CreateMessageBox(SpriteSheet sheet, SpriteFont font, string message, Action<bool> onComplete,
        float z, string yes = "YES", string no = "NO")
    {
        GuiMessageBox box = Adopt(GuiMessageBox.Create(Gui, sheet, font, message, onComplete, yes, no));
        box.Z = z;
        return box;
    }

    public GuiNineSlice CreateNineSlice(bool interactive, SpriteSheet spriteSheet, string image)
    {
        return Adopt(GuiNineSlice.Create(Gui, interactive, spriteSheet, image));
    }

    public GuiProgressBar CreateProgressBar(bool interactive, SpriteSheet spriteSheet, string endOff, string endOn,
        string middleOff, string middleOn, string progressEnd)
    {
        return Adopt(GuiProgressBar.Create(Gui, interactive, spriteSheet, endOff, endOn, middleOff, middleOn, progressEnd));
    }

    public GuiRegion CreateRegion()
    {
        return Adopt(GuiRegion.Create(Gui));
    }

    public GuiScrollableContainer CreateScrollableContainer(SpriteFont font, string elevatorImage, Vector2 elevatorSize,
        float elevatorOffset = 0)
    {
        return Adopt(GuiScrollableContainer.Create(Gui, elevatorImage, elevatorSize, elevatorOffset));
    }

    public GuiScrollableLabel CreateScrollableLabel(SpriteFont font, string elevatorImage, Vector2 elevatorSize,
        float elevatorOffset = 0)
    {
        return Adopt(GuiScrollableLabel.Create(Gui, font, elevatorImage, elevatorSize, elevatorOffset));
    }

    public GuiSlider CreateSlider(Orientation orientation, string handleImage)
    {
        // Unlike the other creators, the slider takes no sheet: its handle image is always looked
        // up in the global GUI sprite sheet.
        return Adopt(GuiSlider.Create(Gui, orientation, MonoSingleton<Global>.Instance.GuiSpriteSheet, handleImage));
    }

    public GuiSprite CreateSprite(bool interactive, SpriteSheet spriteSheet, string image)
    {
        return Adopt(GuiSprite.Create(Gui, interactive, spriteSheet, image));
    }

    public GuiSprite CreateSprite(bool interactive, Texture2D texture)
    {
        return Adopt(GuiSprite.Create(Gui, interactive, texture));
    }

    public GuiWordList CreateWordList(SpriteSheet sheet, SpriteFont font, string background, string bullet,
        float relativeWidth, float relativeX, string[] items)
    {
        return Adopt(GuiWordList.Create(Gui, sheet, font, background, bullet, relativeWidth, relativeX, items));
    }

    /// <summary>
    /// Localizes the container and, inside it, the localizable objects and the containers.
    /// </summary>
    public override void Localize(string language)
    {
        base.Localize(language);

        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i).GetComponent<GuiObject>();
            // A container is walked into even when it is not localizable itself, so localizable
            // objects nested at any depth are reached. For example, a label inside a
            // non-localizable container held here is still localized through that container's own
            // Localize.
            if (child != null && (child.Localizable || child is GuiContainer))
            {
                child.Localize(language);
            }
        }
    }

    public float PixelToAbsolute(float pixel)
    {
        // Uses the layer's conversion, so a pixel size gives the same result for every container
        // on one Gui.
        return Gui.PixelToAbsolute(pixel);
    }

    // Private Methods -----------------------------------------------------

    private T Adopt<T>(T child) where T : GuiObject
    {
        // Add keeps the child's position; the same object is then returned, typed as it was
        // created.
        Add(child);
        return child;
    }
}
