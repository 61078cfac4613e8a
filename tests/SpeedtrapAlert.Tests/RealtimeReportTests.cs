using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BraveRia.SpeedtrapAlert;
using BraveRia.SpeedtrapAlert.Communication;
using BraveRia.SpeedtrapAlert.RadarSources.Realtime;
using BraveRia.SpeedtrapAlert.Speedtraps;
using SpeedtrapAlert.Server;
using SpeedtrapAlertAndroid.Communication;
using SpeedtrapAlertAndroid.UIHelpers;
using Xunit;

namespace SpeedtrapAlert.Tests
{
	public class RealtimeReportTests
	{
		[Fact]
		public void Report_IsReadBackByTheRealtimeSourceNearby_AndADislikeIsCountedForIt()
		{
			var port = new TcpListener(IPAddress.Loopback, 0);
			port.Start();
			int number = ((IPEndPoint)port.LocalEndpoint).Port;
			port.Stop();
			LocalServer.Start(number, Path.GetTempPath());
			try
			{
				string url = LocalServer.BaseUrl;
				var comm = new CommunicationSystem();
				var idle = new AutoResetEvent(false);
				comm.CommunicationIdle += (s, e) => idle.Set();
				var source = new RealtimeSource() { Url = url + "realtime" };
				source.QueryParams.Latitude = 52.53;
				source.QueryParams.Longitude = 13.41;
				source.QueryParams.Range = "small";
				source.QueryParams.Region = "DE";
				List<Speedtrap> read = null;
				source.DataReady += (s, e) => read = e.LoadedSpeedtraps.ToList();
				Speedtrap ReadBack() { comm.AddClient(source); Assert.True(idle.WaitOne(10000)); return Assert.Single(read); }

				// Heading east, reported for the opposite direction.
				var location = new AleLocation(52.52, 13.40, 5, LocationProviderType.Satellite) { Heading = Math.PI / 2 };
				var report = new RealtimeReportClient(url, new RealtimeReportPostEventArgs() { POITypeCode = 100400, DirectionType = 1, Location = location, SpeedLimit = 50 });
				comm.AddClient(report);
				Assert.True(idle.WaitOne(10000));
				Assert.Equal((1, 0), (comm.WebRequests, comm.WebRequestFails));

				var sp = ReadBack();
				Assert.True(sp.IsRealtime);
				Assert.Equal((100400, 52.52, 13.40, 270.0, 1, 50.0), (sp.SpeedtrapType, sp.Latitude, sp.Longitude, Math.Round(sp.Direction, 6), sp.DirType, sp.SpeedLimit));

				comm.AddClient(new POIFeedbackClient(url, sp, SpeedtrapFeedbackType.NotHere));
				Assert.True(idle.WaitOne(10000));
				Assert.Equal((0, 1), (ReadBack().Likes, read[0].Dislikes));
				Assert.Equal(0, comm.WebRequestFails);
			}
			finally
			{
				LocalServer.Stop();
			}
		}
	}
}
