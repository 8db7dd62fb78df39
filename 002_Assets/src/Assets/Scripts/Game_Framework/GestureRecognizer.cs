using UnityEngine;

/// <summary>
/// Turns the mouse (or the first touch) into gestures: press, release, tap, pan and swipe.
/// Positions are in screen pixels. The owner calls Update once per frame.
/// </summary>
public class GestureRecognizer
{
    // A touch that moves less than this (pixels) and ends before TapTime is a tap.
    private const float TapDistance = 10.0f;
    private const float TapTime = 0.5f;

    // A pan that ends before SwipeTime after covering SwipeDistance (pixels) is a swipe.
    private const float SwipeDistance = 50.0f;
    private const float SwipeTime = 0.4f;

    private bool touching;
    private bool panning;
    private Vector2 pressPosition;
    private Vector2 previousPosition;
    private float pressTime;

    public event PanData Pan;
    public event PressData Press;
    public event ReleaseData Release;
    public event SwipeData Swipe;
    public event TapData Tap;

    /// <summary>
    /// Whether the current touch has become a hold: it moved past a tap or lasted longer than one.
    /// </summary>
    public bool IsHolding
    {
        get { return touching && (panning || Time.time - pressTime > TapTime); }
    }

    public bool IsTouching()
    {
        return touching;
    }

    public void Start()
    {
        touching = false;
        panning = false;
    }

    public void Update()
    {
        Vector2 position = Input.mousePosition;

        if (Input.GetMouseButtonDown(0))
        {
            touching = true;
            panning = false;
            pressPosition = position;
            previousPosition = position;
            pressTime = Time.time;

            if (Press != null)
            {
                Press(position);
            }
        }

        if (!touching)
        {
            return;
        }

        if (position != previousPosition)
        {
            if (!panning && (position - pressPosition).magnitude > TapDistance)
            {
                panning = true;
            }

            if (panning && Pan != null)
            {
                Pan(position, previousPosition, pressPosition);
            }

            previousPosition = position;
        }

        if (Input.GetMouseButtonUp(0))
        {
            touching = false;
            float duration = Time.time - pressTime;
            Vector2 movement = position - pressPosition;

            if (panning && duration < SwipeTime && movement.magnitude > SwipeDistance && Swipe != null)
            {
                bool horizontal = Mathf.Abs(movement.x) >= Mathf.Abs(movement.y);
                Swipe(pressPosition, horizontal ? movement.x : movement.y, horizontal ? SwipeDirection.Horizontal : SwipeDirection.Vertical);
            }

            if (!panning && duration <= TapTime && Tap != null)
            {
                Tap(position);
            }

            if (Release != null)
            {
                Release(position, pressPosition);
            }

            panning = false;
        }
    }
}
