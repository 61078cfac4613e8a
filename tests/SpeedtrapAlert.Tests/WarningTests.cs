using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Speech.Tts;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using BraveRia.SpeedtrapAlert;
using BraveRia.SpeedtrapAlert.Alerts;
using BraveRia.SpeedtrapAlert.RadarSources.Manager;
using BraveRia.SpeedtrapAlert.Speedtraps;
using SpeedtrapAlertAndroid;
using SpeedtrapAlertAndroid.Audio;
using SpeedtrapAlertAndroid.Warning;
using Xunit;
using static SpeedtrapAlert.Tests.DetectionTests;

namespace SpeedtrapAlert.Tests
{
	[Collection("Device")]
	public class WarningTests
	{
		/// <summary>
		/// The app started on a US device with the cameras handed to detection as a database's are, its
		/// sounds and voice ready, and the location service started from the main screen.
		/// </summary>
		internal static void Start(params Speedtrap[] cameras)
		{
			Device.LocaleName = "en-US";
			Device.Launch(typeof(App).Assembly);
			App.Current.DetectionSystem.OnRadarsDataReady(null, new RadarsDataReadyEventArgs() { LoadedSpeedtraps = cameras.ToList(), Online = false });
			var audio = App.Current.AudioSystem;
			for (int i = 0; i < 100 && (!audio.SpeechReady || audio.Beeper == null || audio.SoundEffectsState != SoundSourceState.Ready); i++)
				Device.Pump(20);
			Device.FindView("trackme").PerformClick();
			Device.RunPending();
		}

		internal static void Stop()
		{
			Device.Stop();
			Device.LocaleName = null;
		}

		/// <summary>
		/// Drives east along the cameras' latitude at that speed, one fix a second, from and to those metres
		/// east of them, calling each after a fix; gives what the device logged meanwhile, each fix logged
		/// as "fix: metres".
		/// </summary>
		internal static List<string> Drive(double from, double to, double speed, Action<double> each = null)
		{
			int logged = Device.Log.Count;
			for (double x = from; x < to; x += speed / 3.6)
			{
				Device.Record("fix", x.ToString("F0"));
				Device.Fix(Lat, Lon + x * DegPerMetre, speed, 90);
				Device.Pump(10);
				while (App.Current.AudioSystem.Synthesizer.IsSpeaking) // speech is logged by the engine's thread
					Thread.Sleep(5);
				each?.Invoke(x);
			}
			return Device.Log.Skip(logged).ToList();
		}

		// Where the car was when the entry was logged.
		static int Metres(List<string> log, int index) => int.Parse(log.Take(index).Last(l => l.StartsWith("fix: ")).Substring(5));

		static bool Shown() => Device.FindView("primary_alert").Visibility == ViewStates.Visible;

		[Fact]
		public void TheAppWarnsOfTheCameraAheadByVoiceAndOnTheMainScreenUntilItIsPassed()
		{
			var camera = Camera(0, 90);
			Start(camera);
			try
			{
				var shown = new Dictionary<double, string>();
				var log = Drive(-1203, 300, 90, x => shown[x] = Shown() ? ((TextView)Device.FindView("poi_name")).Text : null);

				// The profile's first warning distance at this speed, its sound first, then its continuous
				// warning, and the beeper while speeding, all before the camera.
				double first = WarningSystem.FirstWarningDistance(camera.Alert, 90);
				int spoken = log.FindIndex(l => l.StartsWith("spoken: Fixed speed camera, speed limit 31, in "));
				Assert.InRange(Metres(log, spoken), -first - 5, -first + 30);
				Assert.Equal(Metres(log, spoken), Metres(log, log.FindIndex(l => l.StartsWith("played: " + camera.Alert.FirstWarningSound))));
				int cont = log.FindIndex(l => l.StartsWith("played: " + camera.Alert.ContWarningSound));
				Assert.InRange(Metres(log, cont), -Alert.ContWarningDistanceMetric(camera.Alert, UnitsType.Imperial1) - 5, 0);
				var beeps = log.Select((l, i) => (l, i)).Where(e => e.l.StartsWith("beeped: ")).Select(e => Metres(log, e.i)).ToList();
				Assert.NotEmpty(beeps);
				Assert.All(beeps, m => Assert.InRange(m, -camera.Alert.BeeperDistance, 0));

				Assert.All(shown.Where(s => s.Key < -first - 30 || s.Key > 25), s => Assert.Null(s.Value));
				Assert.All(shown.Where(s => s.Key > -first + 30 && s.Key < 0), s => Assert.Equal("Fixed speed camera", s.Value));
			}
			finally
			{
				Stop();
			}
		}

		[Fact]
		public void SectionAverageOverTheLimitIsSpokenUntilTheSectionEnds()
		{
			var start = Camera(0, 90, 100010, 50);
			start.SectionLength = 1000;
			Start(start);
			try
			{
				var log = Drive(-603, 1100, 60);

				int above = log.FindIndex(l => l.StartsWith("spoken: Average speed is above the limit"));
				Assert.InRange(Metres(log, above), 0, 60 / 3.6);
				int end = log.FindIndex(l => l.StartsWith("spoken: End of control zone"));
				Assert.InRange(Metres(log, end), 1000, 1000 + 60 / 3.6);
				Assert.Contains(log.Select((l, i) => (l, i)).Take(end), e => e.l.StartsWith("beeped: ") && Metres(log, e.i) >= 0);
			}
			finally
			{
				Stop();
			}
		}

		[Fact]
		public void ACameraShortlyAfterABendIsWarnedOfBeforeTheBendOnlyAlongTheRoadNetwork()
		{
			// The road runs east to the cameras' line, then north; the camera stands 300 m up the road
			// facing north.
			var camera = Camera(0, 0);
			camera.Latitude += 300 / 111200.0;
			camera.QuadKey = BraveRia.Spherical.Grid.SphereGridHelper.BuildQuadKey(camera, Speedtrap.QUADKEY_DEPTH);
			var file = RoadNetworkTests.StoreFile("bend.osm");
			Start(camera);
			try
			{
				Assert.DoesNotContain(Drive(-700, -20, 50), l => l.StartsWith("spoken: "));

				Device.FindView("trackme").PerformClick();
				Device.RunPending();
				Assert.True(App.Current.RoadNetworkManager.LoadFromBinaryFiles(new[] { file }));
				Device.FindView("trackme").PerformClick();
				Device.RunPending();
				// a second between fixes, as on a device, lets the route be built in the background
				var log = Drive(-700, -20, 50, x => { for (int i = 0; i < 50 && App.Current.DetectionSystem.RoadNetworkQuery == null; i++) Device.Pump(10); });
				Assert.Contains(log, l => l.StartsWith("spoken: Fixed speed camera, speed limit 31, in "));
				Assert.InRange(Metres(log, log.FindIndex(l => l.StartsWith("spoken: "))), -WarningSystem.FirstWarningDistance(camera.Alert, 50) + 300 - 20, -20);
			}
			finally
			{
				Stop();
			}
		}

		[Fact]
		public void ASoundNotLoadedYetIsPlayedForEachOfTwoQuickCalls()
		{
			Start();
			try
			{
				var audio = App.Current.AudioSystem;
				Assert.DoesNotContain("dingding", audio.SoundEffectsInPool);
				int logged = Device.Log.Count;
				audio.Play("dingding", 1);
				audio.Play("dingding", 1);
				for (int i = 0; i < 100 && Device.Log.Skip(logged).Count(l => l.StartsWith("played: dingding")) < 2; i++)
					Device.Pump(20);
				Assert.Equal(2, Device.Log.Skip(logged).Count(l => l.StartsWith("played: dingding")));
			}
			finally
			{
				Stop();
			}
		}

		[Fact]
		public void TheCultureOfSpeechIsTheVoicesOrItsLanguagesForAVoiceOfALanguageAlone()
		{
			Start();
			var synthesizer = App.Current.AudioSystem.Synthesizer;
			var german = new Voice("de-x-local", new Java.Util.Locale("de"), VoiceQuality.High, false);
			synthesizer.Voices.Add(german);
			try
			{
				Assert.Equal("en-US", App.Current.AudioSystem.CultureInfoOfSpeech.Name);
				Assert.Equal(OperationResult.Success, synthesizer.SetVoice(german));
				Assert.Equal("de", App.Current.AudioSystem.CultureInfoOfSpeech.Name);
			}
			finally
			{
				synthesizer.Voices.Remove(german);
				Stop();
			}
		}

		[Fact]
		public void FirstWarningComesAtTheProfilesDistanceOrTime()
		{
			var fixedDistance = new Alert(1, "Camera", UnitsType.Metric) { VariableDistanceWarning = false, FirstWarningDistance = 500 };
			Assert.Equal(500, WarningSystem.FirstWarningDistance(fixedDistance, 130));

			// 825 m is the way covered in 29.7 s at 100 km/h: half of it at 50 km/h, never nearer than
			// the continuous warning nor farther than the detection range.
			var variable = new Alert(1, "Camera", UnitsType.Metric) { FirstWarningDistance = 825, ContWarningDistance = 200 };
			Assert.Equal(412.5, WarningSystem.FirstWarningDistance(variable, 50), 6);
			Assert.Equal(200, WarningSystem.FirstWarningDistance(variable, 20));
			Assert.Equal(WarningSystem.MAX_DETECTION_RANGE, WarningSystem.FirstWarningDistance(variable, 300));

			// A profile asking for speed near the limit stays silent below it.
			var camera = Camera(0, 90);
			camera.Alert = new Alert(1, "Camera", UnitsType.Metric) { FirstWarningRelativeSpeed = 5 };
			Assert.False(camera.FirstAudibleAlertRequired(44, false));
			Assert.True(camera.FirstAudibleAlertRequired(45, false));
			// 3 mph below the 50 km/h limit is 45.2 km/h
			camera.Alert = new Alert(1, "Camera", UnitsType.Imperial1) { FirstWarningRelativeSpeed = 3 };
			Assert.False(camera.FirstAudibleAlertRequired(45, false));
			Assert.True(camera.FirstAudibleAlertRequired(46, false));
		}

		[Fact]
		public void SpeedingCountsFromTheLimitPlusTheToleranceOfItsUse()
		{
			var tolerance = new Tolerance() { Margin1AsSpeed = 5, Margin2AsPercent = 0.05, Margin2Threshold = 100, AppliesTo = Tolerance.Usage.Radars };

			Assert.Equal(AlertLevel.Zero, WarningSystem.SpeedingLevel(50, 50, tolerance, Tolerance.Usage.Radars));
			Assert.Equal(AlertLevel.Medium, WarningSystem.SpeedingLevel(55, 50, tolerance, Tolerance.Usage.Radars));
			Assert.Equal(AlertLevel.High, WarningSystem.SpeedingLevel(56, 50, tolerance, Tolerance.Usage.Radars));
			Assert.Equal(AlertLevel.Medium, WarningSystem.SpeedingLevel(136, 130, tolerance, Tolerance.Usage.Radars));
			Assert.Equal(AlertLevel.High, WarningSystem.SpeedingLevel(137, 130, tolerance, Tolerance.Usage.Radars));
			Assert.Equal(AlertLevel.High, WarningSystem.SpeedingLevel(51, 50, tolerance, Tolerance.Usage.AvgSpeedCheck));
			Assert.Equal(AlertLevel.Zero, WarningSystem.SpeedingLevel(90, 0, tolerance, Tolerance.Usage.Radars));
		}
	}
}
