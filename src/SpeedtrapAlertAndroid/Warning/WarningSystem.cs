using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using BraveRia.Spherical;
using BraveRia.SpeedtrapAlert;
using BraveRia.SpeedtrapAlert.Alerts;
using BraveRia.SpeedtrapAlert.Detection;
using BraveRia.SpeedtrapAlert.Speedtraps;
using BraveRia.SpeedtrapAlert.Warning;
using SpeedtrapAlertAndroid.Audio;
using SpeedtrapAlertAndroid.LocationTrackingSystem;
using SpeedtrapAlertAndroid.Services;

namespace SpeedtrapAlertAndroid.Warning
{
	/// <summary>
	/// Warns of the cameras ahead: on each new location it asks the detection system for them, keeps a
	/// SpeedtrapWarning per camera from its first warning distance until it is passed, and gives each the
	/// warnings of its alert profile: the first by voice or sound, the continuous one nearer in, the beeper
	/// when speeding, and the average-speed check after a section start. Distances are metres, speeds km/h.
	/// </summary>
	public class WarningSystem
	{
		public const double MAX_DETECTION_RANGE = Alert.MAX_DISTANCE_METRIC;
		public const int BEEPER_INTERVAL = 2; // s
		public const int SPEAKING_INTERVAL = 30; // s, between repeats of the average-speed warning
		public const int ID_NOTIFICATION_WARNING = 102;

		protected object _LockObject = new object();
		protected Context _Context;
		protected Dictionary<Speedtrap, SpeedtrapWarning> _Warnings = new Dictionary<Speedtrap, SpeedtrapWarning>();
		protected bool _Visualized;
		protected bool _NoSignal;
		protected Speedtrap _Voting;
		protected DateTime _VotingUntil;

		public TrackingSystem TrackingSystem { get; protected set; }
		public IAverageSpeedCounter AverageSpeedCounter { get; protected set; }
		public DetectionSystem DetectionSystem { get; protected set; }
		public AudioSystem AudioSystem { get; protected set; }
		public RegionSystemBase RegionSystem { get; protected set; }

		/// <summary>
		/// Margins over a limit before speeding is warned of: 5 km/h up to 100 km/h, 5 % above.
		/// </summary>
		public Tolerance Tolerance { get; set; } = new Tolerance() { Margin1AsSpeed = 5, Margin2AsPercent = 0.05, Margin2Threshold = 100, AppliesTo = Tolerance.Usage.Everything };

		/// <summary>
		/// In megacity mode a first warning is audible only at or over the camera's speed limit.
		/// </summary>
		public bool MegacityMode { get; protected set; }

		/// <summary>
		/// No screen shows the warnings: they go to a notification instead.
		/// </summary>
		public bool InBackground { get; set; } = true;
		public WarningNotificationState NotificationState { get; protected set; }

		public event EventHandler<VisualizationEventArgs> Visualization;
		public event EventHandler<MapVisualizationEventArgs> MapVisualization;
		public event EventHandler<GeometryVisualizationEventArgs> GeometryVisualization;
		public event EventHandler<SpeedtrapVotingEventArgs> SpeedtrapVoting;

		public WarningSystem(Context context, TrackingSystem trackingSystem, DetectionSystem detectionSystem, AudioSystem audioSystem, RegionSystemBase regionSystem)
		{
			_Context = context;
			TrackingSystem = trackingSystem;
			AverageSpeedCounter = trackingSystem;
			DetectionSystem = detectionSystem;
			AudioSystem = audioSystem;
			RegionSystem = regionSystem;

			trackingSystem.StateChanged += OnTrackingSystemStateChanged;
		}

		public void SetMegacityMode(bool useMegacityMode)
		{
			MegacityMode = useMegacityMode;
		}

		/// <summary>
		/// Ends every warning and section and forgets the detection state, as when the service stops or
		/// the alert profiles are replaced.
		/// </summary>
		public void Shutdown()
		{
			lock (_LockObject)
			{
				foreach (var w in _Warnings.Values.ToList())
					EndWarning(w);
				if (_Voting != null)
					RaiseSpeedtrapVoting(SpeedtrapVotingEvent.NoVoting, _Voting);
				_Voting = null;
				_NoSignal = false;
				DetectionSystem.ResetDetectionState();
				Visualize(DateTime.UtcNow);
			}
		}

		/// <summary>
		/// The first warning distance: the profile's distance, or with a variable distance the way covered
		/// at this speed in the time the profile's distance takes at 100 km/h (60 mph in imperial units).
		/// It is never nearer than the continuous warning nor farther than the detection range.
		/// </summary>
		public static double FirstWarningDistance(Alert alert, double speed)
		{
			UnitsType units = alert != null ? alert.Units : UnitsType.Metric;
			double distance = Alert.FirstWarningDistanceMetric(alert, units);
			if (Alert.VarDistanceWarning(alert))
				distance = distance / (units == UnitsType.Metric ? 27.77777777777778 : 26.8224) * speed / 3.6;

			return Math.Min(Math.Max(distance, Alert.ContWarningDistanceMetric(alert, units)), MAX_DETECTION_RANGE);
		}

		/// <summary>
		/// Medium over the limit, High over the limit plus the tolerance; Zero without a limit.
		/// </summary>
		public static AlertLevel SpeedingLevel(double speed, double limit, Tolerance tolerance, Tolerance.Usage usage)
		{
			if (limit <= 0 || speed <= limit)
				return AlertLevel.Zero;
			return speed > limit + tolerance.GetMetricValue(limit, usage) ? AlertLevel.High : AlertLevel.Medium;
		}

		protected void OnTrackingSystemStateChanged(object sender, TrackingSystemStateChangedEventArgs e)
		{
			lock (_LockObject)
			{
				if (e.EventType == TrackingSystemEventType.NewLocationReceived)
				{
					if (_NoSignal && e.NewLocation.IsValidPosition)
					{
						_NoSignal = false;
						AudioSystem?.Speak(null, Text(MultilanguageTexts.GPSSignalDetected));
					}
					NewLocation(e.NewLocation);
				}
				else if (e.EventType == TrackingSystemEventType.NoSignalDetected && !_NoSignal)
				{
					_NoSignal = true;
					AudioSystem?.Speak(null, Text(MultilanguageTexts.NoGPSSignal));
				}
			}
		}

		/// <summary>
		/// Fixes with no heading yet (the first, or ones the tracking refused) leave the warnings as they
		/// are.
		/// </summary>
		protected void NewLocation(AleLocation location)
		{
			if (!location.IsValidPosition || !location.HasHeading)
				return;

			DateTime now = location.Timestamp;
			double speed = location.KalmanSpeed;

			// The route is followed first: detection drops cameras off the route it finds.
			var query = DetectionSystem.GetRoute(location, out _);
			DetectionSystem.DetectSpeedtrapsOnRoute(query, location);
			var detected = DetectionSystem.DetectSpeedtraps(location, MAX_DETECTION_RANGE, out _);
			// The closest camera on the route ahead is warned of at its distance along the route, also
			// where the straight line does not find it (shortly after a bend); it stays one warning.
			var onRoute = DetectionSystem.ClosestSpeedtrapOnRoute(0);
			if (onRoute != null && onRoute.Speedtrap.Distance >= 0)
			{
				onRoute.Speedtrap.Distance = query.CurrentDistanceToEnd - query.RoutePolyline[onRoute.Node].DistanceFromEnd + onRoute.DistanceFromNode;
				if (!detected.Contains(onRoute.Speedtrap))
					detected.Add(onRoute.Speedtrap);
			}

			var seen = new HashSet<Speedtrap>();
			foreach (var sp in detected)
			{
				seen.Add(sp);
				_Warnings.TryGetValue(sp, out SpeedtrapWarning w);
				if (sp.Distance >= 0)
				{
					if (w == null)
					{
						if (sp.Distance > FirstWarningDistance(sp.Alert, speed))
							continue;
						w = new SpeedtrapWarning() { Id = Guid.NewGuid(), Speedtrap = sp, JustDetected = true, DetectedAt = sp.Distance, DetectionTime = now };
						_Warnings.Add(sp, w);
						// The finish of a running section takes over its distance left.
						var section = _Warnings.Values.FirstOrDefault(s => s.Section != null && s.Speedtrap.PairSpeedtrap == sp.Id);
						if (section != null)
							section.SectionFinish = w;
						MapVisualization?.Invoke(this, new MapVisualizationEventArgs() { Speedtrap = sp, AlertMode = true });
					}
					else
						w.JustDetected = false;

					UpdateAhead(w, speed);
				}
				else if (w != null && w.Section == null)
					PassWarning(w, location, now);
			}

			// Cameras no longer ahead end their warnings; started sections go on until their end.
			foreach (var w in _Warnings.Values.Where(w => w.Section == null && !seen.Contains(w.Speedtrap)).ToList())
				EndWarning(w);
			foreach (var w in _Warnings.Values.Where(w => w.Section != null).ToList())
				UpdateSection(w, speed, now);

			if (_Voting != null && now > _VotingUntil)
			{
				RaiseSpeedtrapVoting(SpeedtrapVotingEvent.NoVoting, _Voting);
				_Voting = null;
			}

			var beeper = _Warnings.Values.Where(w => w.Beeper > 0).OrderByDescending(w => w.Beeper).FirstOrDefault();
			if (beeper != null)
				AudioSystem?.Beep(beeper.Beeper, beeper.BeeperInterval);

			Visualize(now);
		}

		protected void UpdateAhead(SpeedtrapWarning w, double speed)
		{
			Speedtrap sp = w.Speedtrap;
			Alert alert = sp.Alert;
			UnitsType units = alert != null ? alert.Units : UnitsType.Metric;
			double distance = sp.Distance;

			w.IsAhead = true;
			w.SpeedLimit = sp.GetSpeedLimit(false);
			if (sp.SectionLength > 0)
				w.DistanceLeft = distance + sp.SectionLength;
			w.OverspeedAlert = SpeedingLevel(speed, w.SpeedLimit, Tolerance, Tolerance.Usage.Radars);
			// Cameras never shown (section ends) are not spoken of either: the section says its end.
			if (w.Hidden)
				return;

			// A type spoken every time, or a speed high enough for the profile (in megacity mode at
			// least the limit).
			w.VoiceWarningRequired = sp.AlwaysSpeakAlert ||
				(sp.FirstAudibleAlertRequired(speed, false) && !(MegacityMode && w.SpeedLimit > 0 && speed < w.SpeedLimit));
			// A first warning given within the continuous warning's distance stands for both.
			double contDistance = Alert.ContWarningDistanceMetric(alert, units);
			if (w.VoiceWarningRequired && w.VoiceWarningDone == 0)
			{
				w.VoiceWarningDone = distance <= contDistance ? 2 : 1;
				Warn(alert, alert != null ? alert.FirstWarningSound : null, FirstWarningText(w, distance));
			}
			else if (w.VoiceWarningDone == 1 && contDistance > 0 && distance <= contDistance)
			{
				w.VoiceWarningDone = 2;
				if (alert != null && alert.ContWarningVocal)
					Warn(alert, null, Text(MultilanguageTexts.InDistance, SpokenDistance(distance)));
				else
					Warn(null, alert != null ? alert.ContWarningSound : null, null);
			}

			// The beeper sounds within its distance when speeding: over the limit plus the tolerance,
			// or for a camera with no speed limit over the profile's beeper speed. It beeps twice in
			// the nearer half.
			bool speeding = w.SpeedLimit > 0 && DetectionSystem.AlertsManager.ViolationSpeedOrUnknown(sp)
				? w.OverspeedAlert == AlertLevel.High
				: alert != null && alert.BeeperSpeed > 0 && speed >= alert.BeeperSpeedMetric;
			double beeperDistance = alert != null ? alert.BeeperDistance : 0;
			w.Beeper = speeding && beeperDistance > 0 && distance <= beeperDistance ? (distance <= beeperDistance / 2 ? 2 : 1) : 0;
			w.BeeperInterval = BEEPER_INTERVAL;
		}

		/// <summary>
		/// A passed section start with a known length begins the average-speed check; one without a
		/// length restarts the overall average. Other cameras end their warning.
		/// </summary>
		protected void PassWarning(SpeedtrapWarning w, AleLocation location, DateTime now)
		{
			Speedtrap sp = w.Speedtrap;
			AvgSpeedSectionProcessing processing = AvgSpeedSectionProcessing.None;
			IList<GeoCoordinate> path = null;
			double length = -1;
			if (sp.SpeedtrapType == 4 || sp.SpeedtrapType == 100010 || sp.SpeedtrapType == 100014 || sp.SpeedtrapType == 100015)
			{
				path = DetectionSystem.BuildFullSectionRoute(sp, out length);
				processing = length > 0 ? AvgSpeedSectionProcessing.ControlAverage : AvgSpeedSectionProcessing.ResetAverage;
			}

			if (processing == AvgSpeedSectionProcessing.ControlAverage)
			{
				w.IsAhead = false;
				w.JustPassed = true;
				w.Beeper = 0;
				w.OverspeedAlert = AlertLevel.Zero;
				w.DistanceLeft = length;
				w.Section = AverageSpeedCounter.StartAverageSpeedSection(w.Id, location, length);
				AverageSpeedCounter.DisplaySectionFirst(w.Id);
				if (path != null)
					GeometryVisualization?.Invoke(this, new GeometryVisualizationEventArgs() { Id = w.Id, GeometryType = sp.ExtraInfo.GeometryType, Path = path, StrokeColor = sp.Alert != null ? sp.Alert.ColorArgb : 0 });
			}
			else
			{
				if (processing == AvgSpeedSectionProcessing.ResetAverage)
					AverageSpeedCounter.ResetGlobalAverageSpeed(location);
				EndWarning(w);
			}

			// A passed realtime report may be voted on for a while.
			if (sp.IsRealtime && sp.AllowFeedbackInMovement)
			{
				if (_Voting != null)
					RaiseSpeedtrapVoting(SpeedtrapVotingEvent.NoVoting, _Voting);
				_Voting = sp;
				_VotingUntil = now.AddSeconds(InBackground ? Speedtrap.VOTE_MAX_TIME_BACKGROUND : Speedtrap.VOTE_MAX_TIME);
				RaiseSpeedtrapVoting(SpeedtrapVotingEvent.Nothing, sp);
			}
		}

		/// <summary>
		/// The section's average against its limit plus the tolerance: over it the driver is told, and
		/// told again while it stays over, with the beeper. The section ends where its length, or its
		/// finish camera, is reached.
		/// </summary>
		protected void UpdateSection(SpeedtrapWarning w, double speed, DateTime now)
		{
			var section = w.Section;
			var finish = w.SectionFinish;
			w.JustPassed = section.TimeStart == now;
			if (finish != null)
				w.DistanceLeft = _Warnings.ContainsValue(finish) ? finish.Speedtrap.Distance : 0;
			else
				w.DistanceLeft = section.TotalDistance - section.DistanceCovered;

			if (w.DistanceLeft <= 0)
			{
				EndWarning(w);
				Warn(w.Speedtrap.Alert, null, Text(MultilanguageTexts.EndOfControlZone));
				return;
			}

			w.SpeedLimit = w.Speedtrap.GetSpeedLimit(false);
			w.SafeSpeed = section.SafeSpeed(w.SpeedLimit, now);
			w.AverageSpeedAlert = SpeedingLevel(section.AverageSpeed, w.SpeedLimit, Tolerance, Tolerance.Usage.AvgSpeedCheck);
			w.Beeper = w.AverageSpeedAlert == AlertLevel.High ? 1 : 0;
			w.BeeperInterval = BEEPER_INTERVAL;
			if (w.AverageSpeedAlert == AlertLevel.High && now >= w.NextSpeedingAlertTime)
			{
				w.NextSpeedingAlertTime = now.AddSeconds(SPEAKING_INTERVAL);
				Warn(w.Speedtrap.Alert, null, Text(MultilanguageTexts.AverageIsAboveLimit));
			}
		}

		protected void EndWarning(SpeedtrapWarning w)
		{
			_Warnings.Remove(w.Speedtrap);
			if (w.Section != null)
			{
				AverageSpeedCounter.StopAverageSpeedSection(w.Id);
				GeometryVisualization?.Invoke(this, new GeometryVisualizationEventArgs() { Id = w.Id, Path = null });
			}
			MapVisualization?.Invoke(this, new MapVisualizationEventArgs() { Speedtrap = w.Speedtrap, AlertMode = false });
		}

		/// <summary>
		/// The screen gets the shown warnings, nearest first, and the one of highest priority; with no
		/// screen, that one goes to a notification, renewed when a warning is new.
		/// </summary>
		protected void Visualize(DateTime now)
		{
			var list = _Warnings.Values.Where(w => !w.Hidden).OrderBy(w => w).ToList();
			int primary = -1;
			for (int i = 0; i < list.Count; i++)
				if (primary < 0 || list[i].Priority(now) > list[primary].Priority(now))
					primary = i;
			bool fresh = list.Any(w => !w.VisualizationDone);
			list.ForEach(w => w.VisualizationDone = true);

			if (list.Count > 0 || _Visualized)
				Visualization?.Invoke(this, new VisualizationEventArgs() { Warnings = list, Primary = primary });
			_Visualized = list.Count > 0;

			var manager = _Context?.GetSystemService(Context.NotificationService) as NotificationManager;
			if (list.Count == 0 || !InBackground)
			{
				if (NotificationState == WarningNotificationState.Displayed)
					manager?.Cancel(ID_NOTIFICATION_WARNING);
				NotificationState = WarningNotificationState.NoNotification;
			}
			else if (fresh || NotificationState == WarningNotificationState.NoNotification)
				NotificationState = WarningNotificationState.Required;

			if (NotificationState == WarningNotificationState.Required && manager != null)
			{
				var w = list[primary];
				var notification = new NotificationCompat.Builder(_Context, SpeedtrapAlertLocationService.ID_NOTIFICATION_CHANNEL)
					.SetContentTitle(DetectionSystem.AlertsManager.SpeedtrapName(w.Speedtrap))
					.SetContentText(RegionSystem.ConvertAndFormatDistance(w.DistanceToDisplay, true) + (w.SpeedLimit > 0 ? ", " + RegionSystem.ConvertAndFormatSpeed(w.SpeedLimit) : ""))
					.SetSmallIcon(Resource.Mipmap.ic_stat_car_info)
					.Build();
				manager.Notify(ID_NOTIFICATION_WARNING, notification);
				NotificationState = WarningNotificationState.Displayed;
			}
		}

		/// <summary>
		/// The profile's parts in its order: name (with both directions or rear facing), limit,
		/// distance.
		/// </summary>
		protected string FirstWarningText(SpeedtrapWarning w, double distance)
		{
			Speedtrap sp = w.Speedtrap;
			string name = sp.SpeakDescription != 0 && !string.IsNullOrEmpty(sp.Description) ? sp.Description : DetectionSystem.AlertsManager.SpeedtrapName(sp);
			if (sp.DirType == 2)
				name += ", " + Text(MultilanguageTexts.Bidirectional);
			if (sp.RearFacing)
				name += ", " + Text(MultilanguageTexts.RearFacing);
			string limit = w.SpeedLimit > 0 ? Text(MultilanguageTexts.SpeedLimit, Alert.FromMetricSpeed(w.SpeedLimit, RegionSystem.Units).ToString("F0")) : null;
			string dist = Text(MultilanguageTexts.InDistance, SpokenDistance(distance));

			string[] parts;
			switch (sp.Alert != null ? sp.Alert.VoiceAlert : VoiceAlertType.AllDistanceLast)
			{
				case VoiceAlertType.OnlyName: parts = new[] { name }; break;
				case VoiceAlertType.NameAndLimit: parts = new[] { name, limit }; break;
				case VoiceAlertType.NameAndDistance: parts = new[] { name, dist }; break;
				case VoiceAlertType.LimitAndDistance: parts = new[] { limit, dist }; break;
				case VoiceAlertType.AllLimitLast: parts = new[] { name, dist, limit }; break;
				default: parts = new[] { name, limit, dist }; break;
			}
			return string.Join(", ", parts.Where(p => p != null));
		}

		/// <summary>
		/// Spoken with the profile's sound before it, or only the sound when the profile has no voice.
		/// </summary>
		protected void Warn(Alert alert, string sound, string text)
		{
			if (AudioSystem == null)
				return;
			if (sound == Alert.SOUND_NONE)
				sound = null;
			if (text != null && !Alert.IsSilent(alert))
				AudioSystem.Speak(sound, text);
			else if (!string.IsNullOrEmpty(sound))
				AudioSystem.Play(sound, 1);
		}

		protected string SpokenDistance(double distance)
		{
			return RegionSystem.ConvertAndFormatDistance(Alert.StickDistanceToMarkerMetric(distance, RegionSystem.Units, false), true);
		}

		/// <summary>
		/// The text in the voice's language when there are texts for it, else in English.
		/// </summary>
		protected string Text(int id, string arg = null)
		{
			string lang = AudioSystem != null ? AudioSystem.Language : null;
			string text = MultilanguageTexts.GetText(id, RegionSystemBase.LanguageIsSupported(lang) ? lang : MultilanguageTexts.DEFAULT_LANGUAGE);
			return arg != null ? string.Format(text, arg) : text;
		}

		protected void RaiseSpeedtrapVoting(SpeedtrapVotingEvent eventType, Speedtrap speedtrap)
		{
			SpeedtrapVoting?.Invoke(this, new SpeedtrapVotingEventArgs() { EventType = eventType, Speedtrap = speedtrap });
		}
	}
}
