/*
 * A persistent singleton that, each frame, samples the mouse into a short history, polls an open
 * on-screen keyboard, steps a GestureRecognizer and raycasts under the pointer. Recognizer press,
 * tap, release and pan callbacks are turned into raycast hits and passed both to event subscribers
 * and to any InputHandler on the hit object. Separately, Update tracks one selected object from
 * raw mouse-button state and raises press, release or cancel for it. The press from that raw path
 * also sets the object that later pan deltas go to. The Gesture events hand subscriptions straight
 * to the recognizer, so they rely on Awake having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Combines ALL input systems and provides unified event handling for input +
/// TextInput, Mouse, Touch, etc.
/// Provides a simple generic EVENT system to controls GameObjects if
/// an InputHandler is attached.
/// Provides Gesture Support.
/// </summary>
public class InputManager : MonoSingleton<InputManager>
{
    #region Events

    /// <summary>
    /// Provides a single point where all tap's can be subscribed to and receieved as events.
    /// </summary>
    public event Action<GameObject, RaycastHit> GameObjectTap;
    /// <summary>
    /// Provides a single point where all press's can be subscribed to and receieved as events.
    /// </summary>
    public event Action<GameObject, RaycastHit> GameObjectPress;
    /// <summary>
    /// Provides a single point where all release's can be subscribed to and receieved as events.
    /// </summary>
    public event Action<GameObject, RaycastHit> GameObjectRelease;

    /// <summary>
    /// Subscriptions go directly onto the recognizer created in Awake, so subscribing before Awake
    /// would dereference null.
    /// </summary>
    public event PanData GesturePan
    {
        add { gestureRecognizer.Pan += value; }
        remove { gestureRecognizer.Pan -= value; }
    }

    public event ReleaseData GestureRelease
    {
        add { gestureRecognizer.Release += value; }
        remove { gestureRecognizer.Release -= value; }
    }

    public event SwipeData GestureSwipe
    {
        add { gestureRecognizer.Swipe += value; }
        remove { gestureRecognizer.Swipe -= value; }
    }

    public event TapData GestureTap
    {
        add { gestureRecognizer.Tap += value; }
        remove { gestureRecognizer.Tap -= value; }
    }

    public event Action<GameObject> TouchCancel;
    public event Action<GameObject, Vector2> TouchDrag;
    public event Action<GameObject> TouchPress;
    public event Action<GameObject> TouchRelease;

    #endregion Events

    #region Fields

    private const float MaxDistance = 20f;
    private const int MouseDeltaSize = 5;
    /// <summary>
    /// Length of the rolling pointer window kept by Update; the delta methods need at least two
    /// entries.
    /// </summary>
    private const int MouseSamples = 5;
    /// <summary>
    /// Ordered oldest first and newest last, and refilled to MouseSamples on every Update.
    /// </summary>
    private List<Vector2> mousePositions = new List<Vector2>();
    private GameObject currentHandler;
    private GestureRecognizer gestureRecognizer;
    private bool isGettingText;
    private Action<string> onKeyboardComplete;
    /// <summary>
    /// Set by OnTouchPress and cleared by OnTouchRelease; OnGestureDrag forwards deltas only while
    /// it is set.
    /// </summary>
    private GameObject pressedHandler;
    /// <summary>
    /// Object pressed through raw mouse input, held until the button is released or the pointer
    /// leaves it.
    /// </summary>
    private GameObject selectedHandler;
    private Action<string> onKeyboardUpdate;
    private TouchScreenKeyboard keyboard;
    private string text = string.Empty;

    #endregion Fields

    #region Properties

    public bool IsHolding
    {
        get { return gestureRecognizer.IsHolding; }
    }

    public bool IsTouching
    {
        get { return gestureRecognizer.IsTouching(); }
    }

    protected override bool IsPersistent
    {
        get { return true; }
    }

    private GestureRecognizer Gestures
    {
        get { return gestureRecognizer; }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Newest sample minus the one before it; before the first Update the list is empty and the
    /// indexer throws.
    /// </summary>
    public Vector2 GetCurrentMouseDelta()
    {
        return mousePositions[mousePositions.Count - 1] - mousePositions[mousePositions.Count - 2];
    }

    /// <summary>
    /// Takes every sample except the newest and averages them with weight i+1, so recent samples
    /// count more, then returns the newest minus that average. With five x values 0,10,20,30,40 the
    /// weights are 1..4 (sum 10), the average is (0+20+60+120)/10 = 20, and the result is 40-20 =
    /// 20.
    /// </summary>
    public Vector2 GetFilteredMouseDelta()
    {
        int count = mousePositions.Count;
        Vector2 end = mousePositions[count - 1];
        Vector2 avg = Vector2.zero;
        int weight = 0;
        for (var i = 0; i < count - 1; i++)
        {
            avg += mousePositions[i] * (i + 1);
            weight += (i + 1);
        }
        avg /= weight;
        return end - avg;
    }

    /// <summary>
    /// Only stores callbacks and opens the keyboard; CheckTextInput delivers results from Update.
    /// Calling again replaces any earlier callbacks without invoking them.
    /// </summary>
    public void GetText(Action<string> onComplete, Action<string> onUpdate = null)
    {
        onKeyboardUpdate = onUpdate;
        onKeyboardComplete = onComplete;
        isGettingText = true;
        text = string.Empty;
        keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.URL);
    }

    /// <summary>
    /// The recognizer must exist before it is subscribed to here and before any Gesture event
    /// accessor runs.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        gestureRecognizer = new GestureRecognizer();
        gestureRecognizer.Start();
        Gestures.Press += OnGesturePress;
        Gestures.Release += OnGestureRelease;
        Gestures.Tap += OnGestureTap;
        Gestures.Pan += OnGestureDrag;
    }

    /// <summary>
    /// Tries cameras in reverse order of Camera.allCameras, casting each ray as far as that
    /// camera's far clip plane; the first hit wins. If nothing is hit, the caller gets null and a
    /// default hit.
    /// </summary>
    private static GameObject FindGameObjectAt(Vector3 position, out RaycastHit hit)
    {
        hit = new RaycastHit();
        foreach (var camera in Camera.allCameras.Reverse())
        {
            Ray ray = camera.ScreenPointToRay(position);
            if (Physics.Raycast(ray, out hit, camera.farClipPlane))
            {
                return hit.transform.gameObject;
            }
        }

        return null;
    }

    private static InputHandler FindInputHandlerAt(Vector3 position)
    {
        RaycastHit raycastHit;
        GameObject gameObject = FindGameObjectAt(position, out raycastHit);
        return GetInputHandler(gameObject);
    }

    private static InputHandler GetInputHandler(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return null;
        }
        // Null when the object has no InputHandler component.
        return gameObject.GetComponent(typeof(InputHandler)) as InputHandler;
    }

    private static bool MousePressed()
    {
        return Input.GetMouseButtonDown(0);
    }

    private static bool MouseReleased()
    {
        return Input.GetMouseButtonUp(0);
    }

    /// <summary>
    /// Moves each pan step as current minus previous position, only to the object pressed through
    /// Update's raw mouse path.
    /// </summary>
    private void OnGestureDrag(Vector2 currentposition, Vector2 previousposition, Vector2 startposition)
    {
        if (pressedHandler != null)
        {
            SystemHelper.Run(TouchDrag, pressedHandler, currentposition - previousposition);
            var inputHandler = GetInputHandler(pressedHandler);
            if (inputHandler != null)
            {
                inputHandler.OnTouchDrag(currentposition - previousposition);
            }
        }
    }

    private void OnGestureTap(Vector2 position)
    {
        RaycastHit hitInfo;
        GameObject gameObject = FindGameObjectAt(position, out hitInfo);
        // Raised even when nothing was hit, with a null object and a default hit.
        SystemHelper.Run(GameObjectTap, gameObject, hitInfo);
        var handler = GetInputHandler(gameObject);
        if (handler != null)
        {
            handler.OnTouchTap();
        }
    }

    private void OnGesturePress(Vector2 position)
    {
        RaycastHit hitInfo;
        GameObject gameObject = FindGameObjectAt(position, out hitInfo);
        SystemHelper.Run(GameObjectPress, gameObject, hitInfo);
        var handler = GetInputHandler(gameObject);
        if (handler != null)
        {
            handler.OnTouchPress();
        }
    }

    /// <summary>
    /// The start point is ignored; the release goes to whatever lies under the release point.
    /// </summary>
    private void OnGestureRelease(Vector2 position, Vector2 start)
    {
        RaycastHit hitInfo;
        GameObject gameObject = FindGameObjectAt(position, out hitInfo);
        SystemHelper.Run(GameObjectRelease, gameObject, hitInfo);
        var handler = GetInputHandler(gameObject);
        if (handler != null)
        {
            handler.OnTouchRelease();
        }
    }

    private void OnTouchCancel(GameObject handler)
    {
        SystemHelper.Run(TouchCancel, handler);
        var inputHandler = GetInputHandler(handler);
        if (inputHandler != null)
        {
            inputHandler.OnTouchCancel();
        }
    }

    private void OnTouchPress(GameObject handler)
    {
        SystemHelper.Run(TouchPress, handler);
        var inputHandler = GetInputHandler(handler);
        if (inputHandler != null)
        {
            inputHandler.OnTouchPress();
        }
        // Recorded so that pan deltas from OnGestureDrag reach this object until it is released.
        pressedHandler = handler;
    }

    private void OnTouchRelease(GameObject handler)
    {
        SystemHelper.Run(TouchRelease, handler);
        var inputHandler = GetInputHandler(handler);
        if (inputHandler != null)
        {
            inputHandler.OnTouchRelease();
        }
        pressedHandler = null;
    }

    private void Update()
    {
        var position = Input.mousePosition;

        #region Gestures

        // A new press clears the history, so the refill below starts the window at the press point
        // rather than spanning back into an earlier drag.
        if (Input.GetMouseButtonDown(0))
        {
            mousePositions.Clear();
        }
        // Drops the oldest sample and pads with the current position up to MouseSamples. Once
        // full, each frame shifts the window by one, so five samples cover the last five frames.
        if (mousePositions.Count > 0)
        {
            mousePositions.RemoveAt(0);
        }
        while (mousePositions.Count < MouseSamples)
        {
            mousePositions.Add(position);
        }

        #endregion Gestures

        // Text input is checked first, then gesture callbacks fire, and raw-mouse selection runs
        // last against a fresh raycast.
        CheckTextInput();
        Gestures.Update();

        //others - mouse/touch input -- these arent abstracted yet
        var lastHandler = currentHandler;
        RaycastHit hit;
        currentHandler = FindGameObjectAt(Input.mousePosition, out hit);

        if (selectedHandler != null)
        {
            //Must have either:
            //	A: Left the area
            //	B: Let go of button
            if (currentHandler != selectedHandler)
            {
                // If the pointer leaves in the same frame the button goes up, this cancel is
                // raised instead of a release.
                OnTouchCancel(selectedHandler);
                selectedHandler = null;
            }
            else if (MouseReleased())
            {
                if ((currentHandler != null) && (currentHandler == selectedHandler))
                {
                    OnTouchRelease(selectedHandler);
                }
                selectedHandler = null;
            }
        }
        //Can choose a new selection only if currently nothing is selected.
        else if ((currentHandler != null) && MousePressed())
        {
            // Only a press that begins over an object selects it; pressing empty space selects
            // nothing.
            selectedHandler = currentHandler;
            OnTouchPress(selectedHandler);
        }
    }

    /// <summary>
    /// Polls the keyboard each frame. Cancel completes with an empty string, done completes with
    /// the typed text, and otherwise the update callback gets the current text.
    /// </summary>
    private void CheckTextInput()
    {
        if (!isGettingText)
        {
            return;
        }
        if (keyboard != null)
        {
            if (keyboard.wasCanceled)
            {
                // The callback is copied and all state is cleared before invoking it, so the
                // callback can call GetText again without its new request being wiped.
                var onComplete = onKeyboardComplete;
                keyboard = null;
                onKeyboardUpdate = null;
                onKeyboardComplete = null;
                isGettingText = false;
                SystemHelper.Run(onComplete, string.Empty);
            }
            else if (keyboard.done)
            {
                var onComplete = onKeyboardComplete;
                string result = keyboard.text;
                keyboard = null;
                onKeyboardUpdate = null;
                onKeyboardComplete = null;
                isGettingText = false;
                SystemHelper.Run(onComplete, result ?? string.Empty);
            }
            else
            {
                SystemHelper.Run(onKeyboardUpdate, keyboard.text ?? string.Empty);
            }
        }
    }

    /// <summary>
    /// Drops both callbacks without invoking either, and releases the keyboard reference.
    /// </summary>
    public void CancelText()
    {
        if (isGettingText)
        {
            onKeyboardComplete = null;
            onKeyboardUpdate = null;
            isGettingText = false;
            keyboard = null;
        }
    }
    #endregion Methods
}
