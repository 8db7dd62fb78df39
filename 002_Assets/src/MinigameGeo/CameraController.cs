using JetBrains.Annotations;
using UnityEngine;

namespace MinigameGeo {
  /// <summary>
  /// Sits on the globe camera: while interactive, dragging turns the camera around the
  /// <see cref="Target"/> (the globe), at the distance it starts at, as if the globe were spun by the finger.
  /// </summary>
  public class CameraController : MonoBehaviour {
    /// <summary>
    /// Pitch is kept within ±80 degrees, so the camera never passes over a pole and turns upside
    /// down.
    /// </summary>
    private const float MaxPitch = 80f;

    [UsedImplicitly]
    public Transform Target;

    public float DegreesPerPixel = 0.25f;

    private float distance;
    private bool interactive;
    private float pitch;
    private float yaw;

    public void SetInteractive(bool value) {
      interactive = value;
    }

    private void OnDrag(Vector2 currentPosition, Vector2 previousPosition, Vector2 startPosition) {
      if (!interactive) {
        return;
      }

      // The surface follows the finger: dragging right brings the west into view, up the south.
      Vector2 delta = currentPosition - previousPosition;
      yaw += delta.x*DegreesPerPixel;
      pitch = Mathf.Clamp(pitch - delta.y*DegreesPerPixel, -MaxPitch, MaxPitch);
      PlaceCamera();
    }

    private void PlaceCamera() {
      Quaternion rotation = Quaternion.Euler(pitch, yaw, 0f);
      transform.rotation = rotation;
      // The camera stays at distance behind the target along its own forward, so it always faces
      // the target's centre.
      transform.position = Target.position - rotation*Vector3.forward*distance;
    }

    [UsedImplicitly]
    private void OnDestroy() {
      if (InputManager.InstanceWithoutCreate != null) {
        // Unsubscribes only if an InputManager still exists.
        InputManager.InstanceWithoutCreate.GesturePan -= OnDrag;
      }
    }

    [UsedImplicitly]
    private void Start() {
      Vector3 angles = transform.rotation.eulerAngles;
      // eulerAngles gives x in 0..360, so values above 180 are made negative before clamping; for
      // example, 350 becomes -10.
      pitch = Mathf.Clamp(angles.x > 180f ? angles.x - 360f : angles.x, -MaxPitch, MaxPitch);
      yaw = angles.y;
      // The orbit distance is fixed here, from the starting position.
      distance = (transform.position - Target.position).magnitude;
      PlaceCamera();

      InputManager.Instance.GesturePan += OnDrag;
    }
  }
}
