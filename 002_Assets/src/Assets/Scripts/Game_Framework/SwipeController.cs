using UnityEngine;

/// <summary>
/// Lets the player cycle through something by dragging and swiping.
/// Use this for level select screens, etc.
/// Make sure clamp is off on camera otherwise the swipe controller wont be able to go
/// outside a plane's boundary.
/// </summary>
public class SwipeController : System.IDisposable
{
    #region Fields

    public bool allowWrap;
    public float clickEdge;
    public float currentValue;
    public bool invertDirection;
    public Rect? rectangle;
    public float targetValue;
    private bool _horizontal;
    private float _velocity;
    private InputManager input;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SwipeController"/> class.
    /// </summary>
    /// <param name="input">The input.</param>
    public SwipeController(InputManager input, bool horizontal = true)
    {
        // Subscribes to the InputManager gesture events, so input must already have run Awake.
        // Dispose removes the subscriptions.
        _horizontal = horizontal;
        this.input = input;
        input.GesturePan += GestureDrag;
        input.GestureSwipe += GestureSwipe;
        input.GestureTap += GestureTap;
        input.GestureRelease += GestureRelease;
    }

    #endregion Constructors

    #region Properties

    public bool doSnap = true;
    public bool enabled = true;

    /// <summary>
    /// Allows target value to go a bit higher/lower than item count.
    /// Makes it feel better.
    /// </summary>
    public float extra = 0.25f;

    public int itemCount = 1;
    public float itemWidth = 100;

    public float maxRestDistance = 0.1f;

    public float smooth = 0.5f;
    public bool useSwipe = true;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Removes the events so nothing is exposed to this object.
    /// </summary>
    public void Dispose()
    {
        // Remove events before dropping this
        input.GesturePan -= GestureDrag;
        input.GestureSwipe -= GestureSwipe;
        input.GestureTap -= GestureTap;
        input.GestureRelease -= GestureRelease;
        input = null;
    }

    /// <summary>
    /// Determines whether this instance is at rest.
    /// </summary>
    /// <returns></returns>
    public bool GetIsAtRest()
    {
        // At rest means no hold in progress and currentValue within maxRestDistance of
        // targetValue.
        return !input.IsHolding && Mathf.Abs(currentValue - targetValue) < maxRestDistance;
    }

    /// <summary>
    /// Gets the currently selected item (when at rest)
    /// </summary>
    /// <returns></returns>
    public int GetSelected()
    {
        if (GetIsAtRest())
        {
            return GetCurrentSelection();
        }
        return -1;
    }

    /// <summary>
    /// Resets the values to zero
    /// </summary>
    public void ResetValues()
    {
        currentValue = targetValue = 0;
        _velocity = 0;
    }

    /// <summary>
    /// Sets the current to target values. Always resets velocity.
    /// </summary>
    /// <param name="current">The current.</param>
    /// <param name="target">The target.</param>
    public void SetCurrentAndTarget(float current, float target)
    {
        currentValue = current;
        SetTargetValue(target);
        _velocity = 0;
    }

    /// <summary>
    /// Sets the current value - snaps target to the current - use set target to
    /// snap current to the target. Always resets velocity.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetCurrentValue(float value)
    {
        currentValue = value;
        SetTargetValue(currentValue);
        _velocity = 0;
    }

    public void SetTarget(int index)
    {
        SetTargetValue(index);
        _velocity = 0;
    }

    /// <summary>
    /// Snaps to a value. Doesnt set velocity to zero - don't use if it effects things w/ velocity.
    /// </summary>
    public void SnapTarget()
    {
        SetTargetValue(Mathf.Round(targetValue));
    }

    /// <summary>
    /// Snaps the target value and current values - forces stop, no more movement. Always resets velocity.
    /// </summary>
    public void SnapValues()
    {
        SetTargetValue(Mathf.Round(targetValue));
        currentValue = targetValue;
        _velocity = 0;
    }

    /// <summary>
    /// Updates the model, user MUST call once per render. Updates currentValue to
    /// animate selection. targetValue is target - current value is a smoothing filter.
    /// </summary>
    public void Update()
    {
        if (itemCount == 0)
        {
            return;
        }
        // Smoothing time is 0.1 while touching so the value follows the finger closely, and smooth
        // otherwise. With itemCount 0 the value is frozen.
        currentValue = Mathf.SmoothDamp(currentValue, targetValue, ref _velocity, input.IsTouching ? 0.1f : smooth);
    }

    /// <summary>
    /// A tap within clickEdge pixels of the left edge returns 1 and one near the right edge returns
    /// -1. A clickEdge of 0 or less turns this off.
    /// </summary>
    private int CheckClickOnEdge(Vector2 position)
    {
        if (clickEdge <= 0)
        {
            return 0;
        }
        if (position.x < clickEdge)
        {
            return 1;
        }
        if (position.x > (Screen.width - clickEdge))
        {
            return -1;
        }
        return 0;
    }

    private void GestureDrag(Vector2 currentPosition, Vector2 previousPosition, Vector2 startPosition)
    {
        if (!enabled)
        {
            return;
        }
        if (!IsInsideRectangle(startPosition))
        {
            return;
        }
        if (itemCount == 0)
        {
            return;
        }
        var unscaled = currentPosition - previousPosition;
        if (invertDirection)
        {
            unscaled *= -1;
        }
        // Converts pixel movement into items. A 50 px drag with itemWidth 100 moves the target by
        // 0.5.
        SetTargetValue(targetValue + (_horizontal ? unscaled.x : unscaled.y) / itemWidth);
    }

    private void GestureRelease(Vector2 releasePosition, Vector2 pressPosition)
    {
        if (!enabled)
        {
            return;
        }
        if (itemCount == 0)
        {
            return;
        }
        if (doSnap)
        {
            // Release settles on the nearest whole item. With doSnap off the target can stay
            // fractional.
            SetTargetValue(Mathf.Round(targetValue));
        }
    }

    private void GestureSwipe(Vector2 pressPosition, float amount, SwipeDirection direction)
    {
        if (!enabled)
        {
            return;
        }
        if (!IsInsideRectangle(pressPosition))
        {
            return;
        }
        if (!useSwipe)
        {
            return;
        }
        // Swipes across the controller's axis are ignored.
        if (_horizontal != (direction == SwipeDirection.Horizontal))
        {
            return;
        }
        if (itemCount == 0)
        {
            return;
        }
        if (invertDirection)
        {
            amount *= -1;
        }

        // amount / |amount| is ±1, so a swipe moves exactly one item from currentValue whatever
        // its strength.
        SetTargetValue(currentValue + amount / Mathf.Abs(amount));
    }

    private void GestureTap(Vector2 position)
    {
        if (!enabled)
        {
            return;
        }
        if (!IsInsideRectangle(position))
        {
            return;
        }
        if (itemCount == 0)
        {
            return;
        }

        var selection = CheckClickOnEdge(position);
        if (selection != 0)
        {
            // Rounding keeps the target on a whole index. Target 2.3 with a left-edge tap becomes
            // round(1.3) = 1.
            SetTargetValue(Mathf.Round(targetValue - selection));
        }
        else
        {
            var current = GetCurrentSelection();
            if (current != -1 && Selected != null)
            {
                Selected(current);
            }
        }
    }

    private int GetCurrentSelection()
    {
        // Repeat wraps the target into [0, itemCount) before rounding. With itemCount 5, target -1
        // gives 4 and 6.2 gives 1.
        return itemCount > 0 ? Mathf.RoundToInt(Mathf.Repeat((targetValue), itemCount)) : -1;
    }

    private bool IsInsideRectangle(Vector2 position)
    {
        // rectangle uses top-left-origin coordinates, so the bottom-origin input y is flipped
        // first. A null rectangle accepts everything.
        return !rectangle.HasValue || rectangle.Value.Contains(new Vector2(position.x, Screen.height - position.y));
    }

    private void SetTargetValue(float value)
    {
        targetValue = value;
        if (!allowWrap)
        {
            // Without wrap the target stays in [-extra, itemCount-1+extra]. With 5 items and extra
            // 0.25 that is [-0.25, 4.25], and snapping brings it back to 0..4.
            targetValue = Mathf.Clamp(targetValue, -extra, itemCount - 1 + extra);
        }
    }

    #endregion Methods

    #region Events

    public event System.Action<int> Selected;

    #endregion Events
}
