/*
 * Tests loading an OSM road network from files copied into the app's isolated storage, and
 * following roads with it. StoreFile copies a file from the test output's Data folder under the
 * stored file's FileName, and every loader then reads it back from that store. Some tests call
 * OSMRoadNetwork.Load and Query directly. Others go through RoadNetworkManager, whose DataReady
 * event hands the network to a DetectionSystem. Because that system builds routes in the
 * background, Drive polls it. A last test parses the download catalogue XML and checks how updates
 * are marked.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using BraveRia.RoadNetwork;
using BraveRia.SpeedtrapAlert;
using BraveRia.SpeedtrapAlert.Detection;
using BraveRia.SpeedtrapAlert.RoadNetwork;
using BraveRia.SpeedtrapAlert.RoadNetwork.Manager;
using Xunit;

namespace SpeedtrapAlert.Tests
{
	public class RoadNetworkTests
	{
		/// <summary>
		/// Headings are in radians, so east is a quarter turn and west three quarters.
		/// </summary>
		const double East = Math.PI / 2, West = 3 * Math.PI / 2;

		static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "Data", name);

		/// <summary>
		/// Accuracy, provider and Kalman speed are fixed, so only position and heading vary between
		/// calls.
		/// </summary>
		static AleLocation Fix(double lat, double lon, double heading) =>
			new AleLocation(lat, lon, 5, LocationProviderType.Satellite) { Heading = heading, KalmanSpeed = 15 };

		// the file of that name in Data/ stored as the app stores a downloaded road network
		internal static RoadNetworkFileBase StoreFile(string name)
		{
			var file = new RoadNetworkFileBase() { Id = Guid.NewGuid(), Name = name };
			// FileMode.Create overwrites any earlier copy stored under the same FileName.
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
			using (var output = store.OpenFile(file.FileName, FileMode.Create))
			using (var input = File.OpenRead(Data(name)))
				input.CopyTo(output);
			return file;
		}

		static OSMRoadNetwork LoadNetwork()
		{
			var network = new OSMRoadNetwork() { FileName = StoreFile("roads.osm").FileName };
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
				Assert.True(network.Load(store));
			return network;
		}

		// GetRoute builds the route in the background and follows it from the next fix on
		static OSMRoadNetworkQueryResult Drive(DetectionSystem detection, double lat, double lon)
		{
			// Tries up to 200 times, 20 ms apart, for about 4 s in all; the sleep sits in the
			// loop's increment, so it runs only after a failed try, and null comes back if no
			// route is ready by then.
			for (int i = 0; i < 200; i++, Thread.Sleep(20))
			{
				var query = detection.GetRoute(Fix(lat, lon, East), out _);
				if (query != null)
					return query;
			}
			return null;
		}

		[Fact]
		public void DetectionFollowsTheRoadAheadOntoTheNextWay()
		{
			var manager = new RoadNetworkManager<RoadNetworkFileBase>();
			var detection = new DetectionSystem();
			manager.DataReady += detection.OnRoadNetworkDataReady;
			// A successful load raises DataReady, which gives the network to detection before the
			// first GetRoute.
			Assert.True(manager.LoadFromBinaryFiles(new[] { StoreFile("roads.osm") }));

			var query = Drive(detection, 50.00005, 10.002);
			Assert.Equal(50, detection.WayMaxSpeed);
			Assert.Equal("B1 Main Street", detection.WayName);

			// Assert.Same requires the route found on Main Street to carry on to 10.017 as the
			// same query object, not a new one.
			Assert.Same(query, Drive(detection, 50.00005, 10.017));
			Assert.Equal(70, detection.WayMaxSpeed);
			Assert.Equal("Country Road", detection.WayName);

			// 0.003 degrees of latitude is about 333 m north, off every way, so there is no route.
			Assert.Null(detection.GetRoute(Fix(50.003, 10.017, East), out _));
		}

		[Fact]
		public void QueryTakesOnlyAWayThatRunsAlongTheHeading()
		{
			var network = LoadNetwork();

			// Heading west, the polyline runs backwards, from longitude 10.005 to 10.0.
			var back = network.Query(Fix(50.00005, 10.002, West), West, -1).RoutePolyline;
			Assert.Equal(new[] { 10.005, 10.0 }, back.Select(p => Math.Round(p.Longitude, 6)));
			Assert.Null(network.Query(Fix(50.00005, 10.002, 0), 0, -1).RoutePolyline);
			Assert.Null(network.Query(Fix(50.00005, 10.017, West), West, -1).RoutePolyline);
		}

		[Fact]
		public void RouteIsLeftAfterAFewFixesAgainstItOrOneFarFromIt()
		{
			var query = LoadNetwork().Query(Fix(50.00005, 10.002, East), East, -1);

			// Three fixes heading against the route are tolerated; the fourth leaves it.
			for (int i = 0; i < 3; i++)
				Assert.True(query.ApplyNewLocation(Fix(50.00005, 10.003, West), West, 15, 5, out _));
			Assert.False(query.ApplyNewLocation(Fix(50.00005, 10.003, West), West, 15, 5, out _));

			query = LoadNetwork().Query(Fix(50.00005, 10.002, East), East, -1);
			// A single fix about 333 m off the road leaves the route at once.
			Assert.False(query.ApplyNewLocation(Fix(50.003, 10.003, East), East, 15, 5, out _));
		}

		[Fact]
		public void BrokenFileIsRejected()
		{
			var manager = new RoadNetworkManager<RoadNetworkFileBase>();
			RoadNetworkDataReadyEventArgs ready = null;
			manager.DataReady += (s, e) => ready = e;
			// The static message must be set before loading, because a failed load copies it into
			// the file's LastError.
			RoadNetworkFileBase.InvalidFormatMessage = "invalid format";
			var file = StoreFile("broken.osm");

			Assert.False(manager.LoadFromBinaryFiles(new[] { file }));
			Assert.False(ready.Success);
			Assert.Empty(ready.RoadNetworks);
			Assert.Equal("invalid format", file.LastError);
		}

		[Fact]
		public void CatalogueListsValidEntriesAndMarksUpdates()
		{
			string xml = File.ReadAllText(Data("road-networks.xml"));
			var list = RoadNetworkManager<RoadNetworkFileBase>.GetDownloadList(xml);

			// Only the valid catalogue entries are listed, and a name with a CRLF is kept as
			// written.
			Assert.Equal(new[] { "Alps", "Test\r\nRoads" }, list.Select(f => f.Name));
			// The upper 16 bits hold 2 and the lower ones 5: (2 << 16) + 5 = 131077.
			Assert.Equal((2u << 16) + 5, list[1].Version);
			Assert.Equal(-1, list[1].ZipSize);

			var manager = new RoadNetworkManager<RoadNetworkFileBase>();
			manager.LoadRoadNetworksList(xml);
			// Rewriting every ">1.0<" as ">1.1<" makes CheckUpdates report an update, but only the
			// first listed file is marked.
			Assert.True(manager.CheckUpdates(RoadNetworkManager<RoadNetworkFileBase>.GetDownloadList(xml.Replace(">1.0<", ">1.1<"))));
			Assert.Equal(new[] { true, false }, manager.Files.Select(f => f.UpdateRequired));
		}
	}
}
