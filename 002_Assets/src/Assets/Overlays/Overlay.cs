/*
 * Base class for overlays. Create adds a named child container under parent, attaches the overlay
 * component to that container's GameObject and stores the container.
 */
using UnityEngine;

public abstract class Overlay : MonoBehaviour
{
    public GuiContainer Container { get; private set; }

    protected static T Create<T>(GuiContainer parent, string name) where T : Overlay
    {
        var guiContainer = parent.CreateContainer();
        GameObject gameObject = guiContainer.gameObject;
        guiContainer.name = name;
        var overlay = gameObject.AddComponent<T>();
        overlay.Container = guiContainer;
        return overlay;
    }
}
