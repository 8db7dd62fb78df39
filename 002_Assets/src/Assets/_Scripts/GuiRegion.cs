using UnityEngine;

/// <summary>
/// An invisible GUI rectangle that takes the taps on it.
/// </summary>
public class GuiRegion : GuiObject
{
    public static GuiRegion Create(Gui layer)
    {
        GameObject regionObject = new GameObject("GuiRegion");

        GuiRegion region = regionObject.AddComponent<GuiRegion>();
        region.InitializeGuiObject(layer, true);

        return region;
    }
}
