/*
 * Checks GeoCoordinate on its own, with no scene: the mapping between latitude/longitude and
 * points on a sphere, great-circle distance in kilometres, and the tolerance test on each axis.
 */
using MinigameGeo;
using UnityEngine;
using Xunit;

public class GeoCoordinateTests
{
    [Fact]
    public void SurfacePositionGivesBackLatitudeAndLongitude()
    {
        // Latitude 0, longitude 0 faces a camera looking along +Z; the north pole is +Y.
        Vector3 front = new GeoCoordinate(0f, 0f).GetSurfacePosition(2f);
        Assert.Equal(-2f, front.z, 4);
        Assert.Equal(2f, new GeoCoordinate(90f, 0f).GetSurfacePosition(2f).y, 4);

        // A tap point off the surface (scaled) still gives the place under it.
        Vector3 wellington = new GeoCoordinate(-41.29f, 174.78f).GetSurfacePosition(0.5f);
        // Tripling the surface point changes only its length, so the place must come back from its
        // direction alone.
        GeoCoordinate back = GeoCoordinate.FromSurfacePosition(wellington*3f);
        Assert.Equal(-41.29f, back.latitude, 3);
        Assert.Equal(174.78f, back.longitude, 3);
    }

    [Fact]
    public void DistanceIsGreatCircleKilometres()
    {
        var lisbon = new GeoCoordinate(38.7223f, -9.1393f);
        var madrid = new GeoCoordinate(40.4168f, -3.7038f);
        Assert.InRange(GeoCoordinate.Distance(lisbon, madrid), 500f, 505f);
        Assert.Equal(0f, GeoCoordinate.Distance(lisbon, lisbon), 3);
    }

    [Fact]
    public void ContainsChecksEachToleranceAcrossTheDateLine()
    {
        var fiji = new GeoCoordinate(-17.7f, 178.1f);
        // Longitude -179 is within 3 degrees of 178.1 only if the gap wraps at 180: 1.9 + 1 = 2.9;
        // latitude -16 is 1.7 from -17.7, within 2.
        Assert.True(fiji.Contains(new GeoCoordinate(-16f, -179f), 2f, 3f));
        Assert.False(fiji.Contains(new GeoCoordinate(-20f, 178.1f), 2f, 3f));
        Assert.False(fiji.Contains(new GeoCoordinate(-17.7f, -177f), 2f, 3f));
    }
}
