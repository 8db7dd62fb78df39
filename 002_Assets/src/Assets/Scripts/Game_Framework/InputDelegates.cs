/*
 * Callback signatures for touch gestures: pan, press, release, swipe and tap, each given Vector2
 * positions, and for swipes also an amount and an axis.
 */
using UnityEngine;

public delegate void PanData(Vector2 currentPosition, Vector2 previousPosition, Vector2 startPosition);
public delegate void PressData(Vector2 pressPosition);
public delegate void ReleaseData(Vector2 releasePosition, Vector2 pressPosition);
public enum SwipeDirection { Horizontal, Vertical }
public delegate void SwipeData(Vector2 pressPosition, float amount, SwipeDirection direction);
public delegate void TapData(Vector2 tapPosition);
