/*
 * Contract for objects that react to touch events, from press and drag to tap, enter, leave and
 * cancel.
 */
using UnityEngine;

public interface InputHandler
{
    void OnTouchCancel();
    void OnTouchDrag(Vector2 amount);
    void OnTouchPress();
    void OnTouchRelease();
    void OnTouchTap();
    void OnTouchEnter();
    void OnTouchLeave();
}
