using System;
using UnityEngine;

namespace MinigameGeo {
  /// <summary>
  /// A place on the globe in degrees. On the globe model, +Y is the north pole and the point
  /// (0, 0, -r), the side facing a camera that looks along +Z, is latitude 0, longitude 0;
  /// east is +X.
  /// </summary>
  [Serializable]
  public class GeoCoordinate {
    public const float EarthRadiusKm = 6371f;

    public float latitude;
    public float longitude;

    public GeoCoordinate() {
    }

    public GeoCoordinate(float latitude, float longitude) {
      this.latitude = latitude;
      this.longitude = longitude;
    }

    /// <summary>
    /// The coordinate of a point given in the globe's local space (any distance from the centre).
    /// </summary>
    public static GeoCoordinate FromSurfacePosition(Vector3 local) {
      double length = Math.Sqrt(local.x*local.x + local.y*local.y + local.z*local.z);
      // The centre has no direction, so it maps to latitude 0, longitude 0.
      if (length <= 0.0) {
        return new GeoCoordinate();
      }
      // Clamped because rounding can put y / length just outside -1..1, where Asin returns NaN.
      double lat = Math.Asin(Math.Max(-1.0, Math.Min(1.0, local.y/length)));
      // Atan2(x, -z) is 0 toward -Z and +90 toward +X (east), with a range of -180..180.
      double lon = Math.Atan2(local.x, -local.z);
      return new GeoCoordinate((float) (lat*180.0/Math.PI), (float) (lon*180.0/Math.PI));
    }

    /// <summary>
    /// Great-circle distance in km (haversine).
    /// </summary>
    public static float Distance(GeoCoordinate a, GeoCoordinate b) {
      double lat1 = a.latitude*Math.PI/180.0;
      double lat2 = b.latitude*Math.PI/180.0;
      double sinLat = Math.Sin((lat2 - lat1)/2.0);
      // Half the longitude difference in radians: degrees × π / 360.
      double sinLon = Math.Sin((b.longitude - a.longitude)*Math.PI/360.0);
      double h = sinLat*sinLat + Math.Cos(lat1)*Math.Cos(lat2)*sinLon*sinLon;
      // Min(1, h) keeps Asin defined when rounding pushes h above 1 near antipodes. For example,
      // from (0, 0) to (0, 90) gives π/2 × 6371 ≈ 10008 km.
      return (float) (2.0*EarthRadiusKm*Math.Asin(Math.Sqrt(Math.Min(1.0, h))));
    }

    /// <summary>
    /// Whether <paramref name="other"/> lies within the given degrees of this coordinate;
    /// longitudes are compared across the date line.
    /// </summary>
    public bool Contains(GeoCoordinate other, float toleranceLatitude, float toleranceLongitude) {
      // Measured the short way round; for example, 170 and -170 give 340, which becomes 20.
      float deltaLon = Math.Abs(other.longitude - longitude)%360f;
      if (deltaLon > 180f) {
        deltaLon = 360f - deltaLon;
      }
      return Math.Abs(other.latitude - latitude) <= toleranceLatitude && deltaLon <= toleranceLongitude;
    }

    /// <summary>
    /// The point in the globe's local space at this coordinate on a sphere of the given radius.
    /// </summary>
    public Vector3 GetSurfacePosition(float radius) {
      double lat = latitude*Math.PI/180.0;
      double lon = longitude*Math.PI/180.0;
      double ring = radius*Math.Cos(lat);
      // The inverse of FromSurfacePosition: (0, 0) gives (0, 0, -r) and longitude 90 gives (r, 0,
      // 0).
      return new Vector3((float) (ring*Math.Sin(lon)), (float) (radius*Math.Sin(lat)), (float) (-ring*Math.Cos(lon)));
    }
  }
}
