/*
 * Tests the spherical helpers that detection relies on. Quadkeys masked to the detection level
 * must match keys built at that level. Tile covers of circles and polylines must match how
 * detection finds the area ahead. Distance, azimuth and destination must agree in round trips, and
 * polyline tests must pick the right section and count failures. Sunrise and sunset are checked,
 * including polar day and night. The sample points include the southern hemisphere, a spot near
 * the pole and one beside the antimeridian.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraveRia.SpeedtrapAlert.Detection;
using BraveRia.SpeedtrapAlert.Speedtraps;
using BraveRia.Spherical;
using BraveRia.Spherical.Grid;
using Xunit;

namespace SpeedtrapAlert.Tests
{
	public class SphericalTests
	{
		// DetectionSystem's own (protected) detection mask and level
		class Detection : DetectionSystem
		{
			public const long Mask = MASK_QUADKEY_DETECTION;
			public const int Level = LEVEL_QUADKEY_DETECTION;
		}

		static readonly GeoCoordinate[] Points =
		{
			new GeoCoordinate(50.0755, 14.4378), new GeoCoordinate(-33.8688, 151.2093), new GeoCoordinate(45, 45),
			new GeoCoordinate(35.264, 45), new GeoCoordinate(89.99, -170), new GeoCoordinate(0.0001, -179.9999)
		};

		[Fact]
		public void QuadKeyMaskedToDetectionLevelIsTheTileTheAreaAheadCovers()
		{
			foreach (var p in Points)
			{
				// Masking a full-depth key must give the same key as one built directly at the
				// detection level.
				long key = SphereGridHelper.BuildQuadKey(p, Speedtrap.QUADKEY_DEPTH) & Detection.Mask;
				Assert.Equal(SphereGridHelper.BuildQuadKey(p, Detection.Level), key);
				// Requires that a point 3000 m north never shares p's detection tile.
				Assert.NotEqual(key, SphereGridHelper.BuildQuadKey(p.PointTo(3000, 1), Speedtrap.QUADKEY_DEPTH) & Detection.Mask);

				// as DetectionSystem.GetAreaAheadQuadkeys: a circle of 1000 m centred 900 m ahead of a vehicle 500 m away
				var vehicle = p.PointTo(500, 2.0);
				// The vehicle stands 500 m from p, so facing back toward p puts p 500 m ahead. The
				// circle centred 900 m ahead then holds p 400 m from its centre, while the one
				// centred 1500 m behind is 2000 m from p.
				double heading = vehicle.AzimuthTo(p);
				// The radius is given in radians: 1000 m divided by the Earth's radius.
				var ahead = SphereGridTile.CoverCircleByTiles(new Cartesian(vehicle.PointTo(900, heading)), 1000 / Geomath.EarthRadius, Detection.Level);
				Assert.Contains(key, ahead.Select(t => t.QuadKey));
				var behind = SphereGridTile.CoverCircleByTiles(new Cartesian(vehicle.PointTo(-1500, heading)), 1000 / Geomath.EarthRadius, Detection.Level);
				Assert.DoesNotContain(key, behind.Select(t => t.QuadKey));

				// The last leg ends 40 m to the side of p, so it passes within the 60 m buffer and
				// p's tile must be covered.
				var route = new List<ICartesian> { vehicle.PointTo(-200, heading), vehicle, p.PointTo(40, heading + Math.PI / 2) };
				Assert.Contains(key, SphereGridTile.CoverPolylineByTiles(route, Detection.Level, 60 / Geomath.EarthRadius).Select(t => t.QuadKey));
			}
		}

		[Fact]
		public void DistanceAzimuthAndDestinationAgree()
		{
			foreach (var p in Points)
				foreach (var (distance, azimuth) in new[] { (10.0, 0.3), (1500.0, 4.0), (250000.0, 2.5) })
				{
					var q = p.PointTo(distance, azimuth);
					// Each round trip must recover the distance to six decimals; HeadingsDiff
					// compares azimuths across the wrap at 2π.
					Assert.Equal(distance, p.DistanceAndAzimuthTo(q, out double az), 6);
					Assert.Equal(0, az.HeadingsDiff(azimuth), 6);
					Assert.Equal(0, p.AzimuthOnSphere(q).HeadingsDiff(azimuth), 6);
					// Angle is in radians, so multiplying by the Earth's radius gives metres.
					Assert.Equal(distance, p.Angle(q) * Geomath.EarthRadius, 6);
				}
		}

		[Fact]
		public void PolylineTestFindsTheSectionAndDistanceToEnd()
		{
			var a = new GeoCoordinate(50, 14);
			// Three points 1000 m apart, due north.
			var line = new List<GeoCoordinate> { a, a.PointTo(1000, 0), a.PointTo(2000, 0) };
			// 1400 m north and 10 m east lies beside the second section, 2000 - 1400 = 600 m from
			// the end.
			var onSecond = a.PointTo(1400, 0).PointTo(10, Math.PI / 2);

			var r = onSecond.TestPolyline(line, 30 / Geomath.EarthRadius);
			Assert.Equal(1, r.SectionIndex);
			Assert.Equal(600, r.DistanceToEnd(), 0);
			// TestSection gives the offset from the section in radians, 10 m / R here, and a
			// negative value for a point outside the section's span.
			Assert.Equal(10 / Geomath.EarthRadius, onSecond.TestSection(line[1], line[2]), 9);
			Assert.True(onSecond.TestSection(line[0], line[1]) < 0);

			// heading test rejects, off the polyline: null, or the previous result with one more failure
			Assert.Null(onSecond.TestPolyline(line, 30 / Geomath.EarthRadius, false, (b, s, f, angle, az) => Math.Abs(az.HeadingsDiff(Math.PI)) < 0.5));
			var far = onSecond.PointTo(100, Math.PI / 2);
			Assert.Null(far.TestPolyline(line, 30 / Geomath.EarthRadius));
			// Given the previous result, a miss returns that same object with its Fails count
			// raised.
			Assert.Same(r, far.TestPolyline(line, 30 / Geomath.EarthRadius, false, null, r));
			Assert.Equal(1, r.Fails);
			// TestRoute gives -1 for a point 100 m off the line.
			Assert.Equal(-1, far.TestRoute(line, -1, 30 / Geomath.EarthRadius, 0, null, out _));
		}

		[Fact]
		public void SunriseSunsetNearestAndPolar()
		{
			var prague = new GeoCoordinate(50.08, 14.42);
			var summer = new DateTimeOffset(2024, 6, 21, 12, 0, 0, TimeSpan.FromHours(2));
			var (rise, set) = prague.NearestSunriseSunset(summer);
			Assert.InRange(rise, new DateTime(2024, 6, 21, 4, 45, 0), new DateTime(2024, 6, 21, 5, 0, 0));
			Assert.InRange(set, new DateTime(2024, 6, 21, 21, 8, 0), new DateTime(2024, 6, 21, 21, 23, 0));
			// late evening: the next sunrise is nearer than this morning's
			Assert.Equal(22, prague.NearestSunriseSunset(summer.AddHours(11)).sunrise.Day);

			var svalbard = new GeoCoordinate(78.2, 15.6);
			// Polar day gives (MinValue, MaxValue); six months later, polar night gives the pair
			// reversed.
			Assert.Equal((DateTime.MinValue, DateTime.MaxValue), svalbard.NearestSunriseSunset(summer));
			Assert.Equal((DateTime.MaxValue, DateTime.MinValue), svalbard.NearestSunriseSunset(summer.AddMonths(6)));
		}
	}
}
