using UnityEngine;

/// <summary>
/// A rectangle on a transform, in the units of its parent (GUI absolute units: x to the right,
/// y down from the parent's top-left). X and Y are the local position (y negated), Z the local
/// depth; Width and Height are kept here and given to the collider that lets input reach it.
/// </summary>
public abstract class MonoBox : MonoBehaviour
{
    private BoxCollider boxCollider;
    private Vector2 size;

    public Transform Parent
    {
        get { return transform.parent; }
        set { transform.parent = value; }
    }

    public Vector3 Position
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    public Rect Bounds
    {
        get { return new Rect(X, Y, Width, Height); }
        set
        {
            Position = new Vector3(value.x, -value.y, Z);
            Size = new Vector2(value.width, value.height);
        }
    }

    /// <summary>
    /// The bounds in world units: x, y of the bottom-left corner (world y goes up).
    /// </summary>
    public Rect WorldBounds
    {
        get { return new Rect(transform.position.x, transform.position.y - ScaledHeight, ScaledWidth, ScaledHeight); }
    }

    public float X
    {
        get { return Position.x; }
        set { Position = new Vector3(value, Position.y, Position.z); }
    }

    public float Y
    {
        get { return -Position.y; }
        set { Position = new Vector3(Position.x, -value, Position.z); }
    }

    public float Z
    {
        get { return Position.z; }
        set { Position = new Vector3(Position.x, Position.y, value); }
    }

    public float Bottom
    {
        get { return Y + Height; }
        set { Y = value - Height; }
    }

    public float Width
    {
        get { return size.x; }
        set { Size = new Vector2(value, size.y); }
    }

    public float Height
    {
        get { return size.y; }
        set { Size = new Vector2(size.x, value); }
    }

    public Vector2 Size
    {
        get { return size; }
        set
        {
            if (value == size)
            {
                return;
            }

            size = value;
            UpdateCollider();
            OnSizeChanged();
        }
    }

    /// <summary>
    /// The size in world units, with the scale of the transform and its parents.
    /// </summary>
    public float ScaledWidth
    {
        get { return Width * transform.lossyScale.x; }
    }

    public float ScaledHeight
    {
        get { return Height * transform.lossyScale.y; }
    }

    /// <summary>
    /// The natural size of the content (e.g. the image's size in its sprite sheet).
    /// </summary>
    public virtual Vector2 OriginalSize
    {
        get { return Size; }
    }

    public bool Visible
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    /// <summary>
    /// Whether taps reach this box (it has a collider).
    /// </summary>
    public bool Interactive
    {
        get { return boxCollider != null; }
        set
        {
            if (value && boxCollider == null)
            {
                CreateCollider();
            }
            else if (!value && boxCollider != null)
            {
                Destroy(boxCollider);
                boxCollider = null;
            }
        }
    }

    protected void CreateCollider()
    {
        if (boxCollider == null)
        {
            boxCollider = gameObject.AddComponent<BoxCollider>();
            UpdateCollider();
        }
    }

    protected virtual void OnSizeChanged()
    {
    }

    // The collider covers the rectangle, which hangs down and right from the position.
    private void UpdateCollider()
    {
        if (boxCollider != null)
        {
            boxCollider.center = new Vector3(size.x / 2, -size.y / 2, 0);
            boxCollider.size = new Vector3(size.x, size.y, 0);
        }
    }
}
