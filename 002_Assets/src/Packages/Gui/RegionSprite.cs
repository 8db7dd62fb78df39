using UnityEngine;

/// <summary>
/// An invisible rectangle that takes taps while interactive: a box (see MonoBox) on the
/// game object it is added to.
/// </summary>
public class RegionSprite : MonoBox
{
    /// <summary>
    /// Adds a region to the game object.
    /// </summary>
    public static RegionSprite Create(GameObject host)
    {
        return host.AddComponent<RegionSprite>();
    }
}
