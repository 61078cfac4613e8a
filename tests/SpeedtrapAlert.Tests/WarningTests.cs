using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Locations;
using Android.StandIn;
using BraveRia.SpeedtrapAlert;
using BraveRia.SpeedtrapAlert.Alerts;
using BraveRia.SpeedtrapAlert.Speedtraps;
using SpeedtrapAlertAndroid.Audio;
using SpeedtrapAlertAndroid.LocationTrackingSystem;
using SpeedtrapAlertAndroid.Warning;
using Xunit;
using static SpeedtrapAlert.Tests.DetectionTests;

namespace SpeedtrapAlert.Tests
{
	public class WarningTests
	{
		static AudioSystem Audio()
		{
			var audio = new AudioSystem(Application.Context) { SoundEffectsInTTS = new HashSet<string>(), SoundEffectsInPool = new HashSet<string>() { "jobro" } };
			audio.Initialize(2, 2, false, false);
			for (int i = 0; i < 100 && (!audio.SpeechReady || audio.Beeper == null || audio.SoundEffectsState != SoundSourceState.Ready); i++, Thread.Sleep(20))
				Device.RunPending();
			return audio;
		}

		/// <summary>
		/// Drives east at that speed, one fix a second, from 1000 m before the camera to 1200 m after it;
		/// gives what the device logged meanwhile.
		/// </summary>
		static List<string> Drive(Speedtrap camera, Alert alert, double speed)
		{
			var tracking = new TrackingSystem();
			var region = new RegionSystemBase() { Region = "FR", Language = "en", Units = UnitsType.Metric, Labels = "m,km,km/h,ft,mi,mph,yd,mi,mph" };
			var audio = Audio();
			var warnings = new WarningSystem(null, tracking, Detection(new List<Alert> { alert }, camera), audio, region);
			warnings.Visualization += (s, e) => Device.Record("shown", e.Warnings.Count.ToString());

			int logged = Device.Log.Count;
			long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			for (double x = -1003; x < 1200; x += speed / 3.6, time += 1000)
			{
				var fix = new Location(LocationManager.GpsProvider) { Latitude = Lat, Longitude = Lon + x * DegPerMetre, Time = time, Accuracy = 5, Speed = (float)(speed / 3.6) };
				Device.Record("fix", x.ToString("F0"));
				tracking.OnLocationChanged(null, new LocationChangedEventArgs(fix));
				while (audio.Synthesizer.IsSpeaking) // speech is logged by the engine's thread
					Thread.Sleep(5);
			}
			return Device.Log.Skip(logged).ToList();
		}

		// Where the car was when the entry was logged.
		static int Metres(List<string> log, int index) => int.Parse(log.Take(index).Last(l => l.StartsWith("fix: ")).Substring(5));

		[Theory]
		[InlineData(70, true)]
		[InlineData(45, false)]
		public void FixesPassingACameraGiveItsWarningsUntilItIsPassed(double speed, bool beeper)
		{
			var alert = new Alert(1, "Speed camera", UnitsType.Metric) { VariableDistanceWarning = false, FirstWarningDistance = 500, ContWarningDistance = 200, BeeperDistance = 400 };
			var log = Drive(Camera(0, 90), alert, speed);

			int spoken = log.FindIndex(l => l.StartsWith("spoken: Speed camera, speed limit 50, in 500 m"));
			Assert.InRange(Metres(log, spoken), -500, -500 + speed / 3.6);
			Assert.Equal(Metres(log, spoken), Metres(log, log.FindIndex(l => l.Contains("played: haydensashi")) + 1));
			int cont = log.FindIndex(l => l.StartsWith("played: ") && l.Contains("jobro"));
			Assert.InRange(Metres(log, cont), -200, -200 + speed / 3.6);

			var beeps = log.Select((l, i) => (l, i)).Where(e => e.l.StartsWith("beeped: ")).Select(e => Metres(log, e.i)).ToList();
			Assert.Equal(beeper, beeps.Any());
			Assert.All(beeps, m => Assert.InRange(m, -400, 0));
			Assert.Equal(3, log.Count(l => l.StartsWith("played: ") || l.StartsWith("spoken: ")));
			int shown = log.FindLastIndex(l => l == "shown: 1");
			Assert.InRange(Metres(log, shown), -speed / 3.6, 0);
			Assert.Equal("shown: 0", log.Skip(shown + 1).First(l => l.StartsWith("shown: ")));
		}

		[Fact]
		public void SectionAverageOverTheLimitIsSpokenUntilTheSectionEnds()
		{
			var start = Camera(0, 90, 100010, 50);
			start.SectionLength = 1000;
			var alert = new Alert(100010, "Section", UnitsType.Metric) { VariableDistanceWarning = false, FirstWarningDistance = 500, ContWarningDistance = 0, BeeperDistance = 0 };
			var log = Drive(start, alert, 60);

			int above = log.FindIndex(l => l.StartsWith("spoken: Average speed is above the limit"));
			Assert.InRange(Metres(log, above), 0, 60 / 3.6);
			int end = log.FindIndex(l => l.StartsWith("spoken: End of control zone"));
			Assert.InRange(Metres(log, end), 1000, 1000 + 60 / 3.6);
			Assert.Contains(log.Take(end), l => l.StartsWith("beeped: "));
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
			Assert.False(camera.FirstAudibleAlertRequired2_(44, false));
			Assert.True(camera.FirstAudibleAlertRequired2_(45, false));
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
