using JetBrains.Annotations;
using UnityEngine;

namespace MinigameGeo {
  /// <summary>
  /// The answer shown on the globe: a marker on the right place, one on the tapped place when it
  /// was wrong, and an arc between the two. Positions are in this object's local space, so it sits
  /// on the globe (or on an object sharing its centre and orientation).
  /// </summary>
  public class EarthMarkers : MonoBehaviour {
    /// <summary>
    /// 32 segments draw 33 line points.
    /// </summary>
    private const int LineSegments = 32;

    // The highest point of an arc between antipodes, as a share of the radius.
    private const float MaxArcHeight = 0.25f;

    [UsedImplicitly]
    public GameObject CorrectMarker;

    [UsedImplicitly]
    public GameObject WrongMarker;

    [UsedImplicitly]
    public LineRenderer Line;

    /// <summary>
    /// The distance in km that the shown line stands for; 0 while there is none.
    /// </summary>
    public float LineDistance { get; private set; }

    public void Clear() {
      CorrectMarker.SetActive(false);
      WrongMarker.SetActive(false);
      // Zero vertices hides the line.
      Line.SetVertexCount(0);
      LineDistance = 0f;
    }

    public void SetCorrectMarker(Vector3 position) {
      PlaceMarker(CorrectMarker, position);
    }

    /// <summary>
    /// Draws the great-circle arc from <paramref name="from"/> to <paramref name="to"/> over a globe of
    /// the given radius, raised in the middle the more the longer it is.
    /// </summary>
    public void SetLine(Vector3 from, Vector3 to, float distanceKm, float radius) {
      // Height grows with distance up to half the circumference, π × 6371 ≈ 20015 km, where it
      // reaches 0.25 of the radius. For example, 10000 km gives about 0.125.
      float height = MaxArcHeight*Mathf.Clamp(distanceKm/(Mathf.PI*GeoCoordinate.EarthRadiusKm), 0f, 1f);

      Line.SetVertexCount(LineSegments + 1);
      for (int i = 0; i <= LineSegments; i++) {
        float t = i/(float) LineSegments;
        Vector3 point = Vector3.Lerp(from, to, t);
        // Each point on the chord is pushed out to the radius and raised by sin(πt), which is 0 at
        // both ends and highest halfway.
        Line.SetPosition(i, point*(radius*(1f + height*Mathf.Sin(Mathf.PI*t))/point.magnitude));
      }
      LineDistance = distanceKm;
    }

    public void SetWrongMarker(Vector3 position) {
      PlaceMarker(WrongMarker, position);
    }

    [UsedImplicitly]
    private void Awake() {
      // Missing markers are created as inactive empty children, so Clear and the setters work
      // without inspector setup.
      if (CorrectMarker == null) {
        CorrectMarker = CreateMarker("CorrectMarker");
      }
      if (WrongMarker == null) {
        WrongMarker = CreateMarker("WrongMarker");
      }
      if (Line == null) {
        Line = gameObject.AddComponent<LineRenderer>();
        // Uses local space, because the positions are given in this object's local space.
        Line.useWorldSpace = false;
      }
    }

    private GameObject CreateMarker(string markerName) {
      var marker = new GameObject(markerName);
      marker.transform.parent = transform;
      marker.SetActive(false);
      return marker;
    }

    private static void PlaceMarker(GameObject marker, Vector3 position) {
      marker.transform.localPosition = position;
      marker.SetActive(true);
    }
  }
}
