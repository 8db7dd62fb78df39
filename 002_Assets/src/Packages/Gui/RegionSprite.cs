using UnityEngine;

/// <summary>
/// An invisible rectangle that takes taps while interactive. It hangs down and right from its
/// position (X, Y with y down, in its parent's units).
/// </summary>
public class RegionSprite : MonoBehaviour
{
    private BoxCollider boxCollider;
    private Vector2 size;

    public float Height
    {
        get { return size.y; }
        set { size.y = value; UpdateCollider(); }
    }

    public bool Interactive
    {
        get { return boxCollider != null; }
        set
        {
            if (value && boxCollider == null)
            {
                boxCollider = gameObject.AddComponent<BoxCollider>();
                UpdateCollider();
            }
            else if (!value && boxCollider != null)
            {
                Destroy(boxCollider);
                boxCollider = null;
            }
        }
    }

    public float Width
    {
        get { return size.x; }
        set { size.x = value; UpdateCollider(); }
    }

    public float X
    {
        get { return transform.localPosition.x; }
        set { transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z); }
    }

    public float Y
    {
        get { return -transform.localPosition.y; }
        set { transform.localPosition = new Vector3(transform.localPosition.x, -value, transform.localPosition.z); }
    }

    /// <summary>
    /// Adds a region to the game object.
    /// </summary>
    public static RegionSprite Create(GameObject host)
    {
        return host.AddComponent<RegionSprite>();
    }

    private void UpdateCollider()
    {
        if (boxCollider != null)
        {
            boxCollider.center = new Vector3(size.x / 2, -size.y / 2, 0);
            boxCollider.size = new Vector3(size.x, size.y, 0);
        }
    }
}
