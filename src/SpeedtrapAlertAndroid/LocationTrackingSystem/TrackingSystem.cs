/*
 * Turns Android location fixes, GPS status reports and a periodic tick into state updates on the
 * shared tracking base. It passes the results on to a map location source and to StateChanged and
 * MapUpdate subscribers. The location, status, provider and timer handlers change base state while
 * holding _LockObject, and map updates are raised after the lock is released. It also fills
 * realtime-source queries for dynamic data. Finally, it keeps a list of average-speed sections
 * that can be started, restarted, removed and reordered by id.
 */
using System;
using System.Linq;
using System.Threading;
using BraveRia.SpeedtrapAlert;
using BraveRia.SpeedtrapAlert.LocationTracking;
using BraveRia.SpeedtrapAlert.RadarSources.Realtime;
using Android.Locations;
using SpeedtrapAlertAndroid.Services;
using Android.App;
using Android.OS;
using Android.Content;
using SpeedtrapAlertAndroid.Map;
using SpeedtrapAlertAndroid.Communication;
using BraveRia.SpeedtrapAlert.Communication;

namespace SpeedtrapAlertAndroid.LocationTrackingSystem
{
	public class TrackingSystem : TrackingSystemBase, IAverageSpeedCounter
	{
		/// <summary>
		/// Seconds. A longer gap between fixes or status reports counts as lost signal, and status
		/// reports are checked at most once per this interval.
		/// </summary>
		protected const double NO_SIGNAL_INTERVAL = 5.0;

		/// <summary>
		/// MinValue means not set yet; any value older than StartTime is replaced by the next
		/// status report's timestamp.
		/// </summary>
		protected DateTimeOffset _LastStatusChange = DateTimeOffset.MinValue;

		protected object _LockObject = new object();

		public event EventHandler<TrackingSystemStateChangedEventArgs> StateChanged;
		public event EventHandler<TrackingSystemMapUpdateEventArgs> MapUpdate;

		public MapLocationSource MapSource { get; protected set; }
		public LocationManager LocManager { get; protected set; }

		public CommunicationSystem CommSystem { get; set; } = null;
		public RealtimeSource RealtimeSource { get; set; } = null;

		public const string REALTIME_SMALL_DISTANCE_NAME = "small";
		public const string REALTIME_MEDIUM_DISTANCE_NAME = "med";

		public AleLocation LastKnownLocation
		{
			get
			{
				// Prefers the base class's last acquired location. Only when there is none does it
				// ask LocationManager for the last GPS fix, then the last network fix. Any
				// exception is swallowed and treated as no location, so the result can be null,
				// and fallback locations are tagged Unknown.
				AleLocation res = LastAcquiredLocation;

				if (res == null)
				{
					Location loc;

					try
					{
						loc = LocManager.GetLastKnownLocation(LocationManager.GpsProvider);
						if (loc == null)
							loc = LocManager.GetLastKnownLocation(LocationManager.NetworkProvider);
					}
					catch
					{
						loc = null;
					}

					if (loc != null)
						res = new AleLocation(loc.Latitude, loc.Longitude, loc.Accuracy, LocationProviderType.Unknown);
				}

				return res;
			}
		}

		public TrackingSystem() : base()
		{
			MapSource = new MapLocationSource();
			LocManager = Application.Context.GetSystemService(Context.LocationService) as LocationManager;
		}

		protected override bool DynamicDataLoad(AleLocation newLocation)
		{
			if (RealtimeSource != null)
			{
				RealtimeSource.QueryParams.Longitude = newLocation != null ? newLocation.Longitude : 0.0;
				RealtimeSource.QueryParams.Latitude = newLocation != null ? newLocation.Latitude : 0.0;
				// The small range is used once a realtime request has succeeded or when there is
				// no location; only a first request with a known location asks for the medium
				// range. A null location queries at 0,0.
				RealtimeSource.QueryParams.Range = RealtimeSource.FirstRealtimeRequestSuccess || newLocation == null ? REALTIME_SMALL_DISTANCE_NAME : REALTIME_MEDIUM_DISTANCE_NAME;

				// Success means AddClient returned a non-negative value. CommSystem is not
				// null-checked, so it has to be set whenever RealtimeSource is.
				return CommSystem.AddClient(RealtimeSource) >= 0;
			}

			return false;
		}

		/// <summary>
		/// Pushes LastKnownLocation to the map as an Android Location. When there is no location or
		/// no MapSource, it returns false and raises nothing.
		/// </summary>
		public bool ApplyLastLocationToMapSource()
		{
			AleLocation loc = LastKnownLocation;
			var res = loc != null && MapSource != null;
			if (res)
			{
				// Satellite locations are tagged with the GPS provider; every other type,
				// including Unknown, is tagged with the network provider.
				var mapLocation = new Location(loc.LocationProvider == LocationProviderType.Satellite ? LocationManager.GpsProvider : LocationManager.NetworkProvider);
				mapLocation.Latitude = loc.Latitude;
				mapLocation.Longitude = loc.Longitude;
				mapLocation.Accuracy = (float)loc.Accuracy;

				MapSource.RaiseOnLocationChangedEvent(mapLocation);
			}

			return res;
		}

		public void OnLocationChanged(object sender, LocationChangedEventArgs e)
		{
			Location loc = e.Location;

			// Fixes without accuracy default to 10, and every fix received here is tagged
			// Satellite whatever its Android provider.
			AleLocation aleLoc = new AleLocation(loc.Latitude, loc.Longitude, loc.HasAccuracy ? loc.Accuracy : 10, LocationProviderType.Satellite);
			if (loc.HasAltitude)
				aleLoc.Altitude = loc.Altitude;
			if (loc.HasSpeed)
				aleLoc.MeasuredSpeed = Math.Round(loc.Speed * 3.6);
			// Location.Time is milliseconds since the Unix epoch, so it is added to 1970-01-01
			// UTC.
			aleLoc.Timestamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((double)loc.Time);
			aleLoc.LocalTimestamp = DateTime.UtcNow;

			AleLocation prevAleLoc = LastGPSLocation;
			if (prevAleLoc != null)
			{
				// sometimes GPS timestamp is below zero bias and equals to UTC timestamp, this is quite rare
				if (aleLoc.Timestamp.Subtract(prevAleLoc.Timestamp).TotalSeconds > NO_SIGNAL_INTERVAL)
				{
					TimeSpan timeDiff;
					// If fix timestamps jump by more than NO_SIGNAL_INTERVAL but the device clock
					// shows less than that since the previous fix, the fix time is rebuilt from
					// the device-clock gap. Example: previous fix 12:00:00, new fix stamped
					// 12:00:20 but arriving 1 s later by device clock, becomes 12:00:01.
					if ((timeDiff = aleLoc.LocalTimestamp.Subtract(prevAleLoc.LocalTimestamp)).TotalSeconds < NO_SIGNAL_INTERVAL)
						aleLoc.Timestamp = prevAleLoc.Timestamp.Add(timeDiff);
				}
			}

			bool update = false;
			double averageHeading = 0.0;
			// Waits at most 50 ms for the lock. If it is still busy, this fix is dropped: no state
			// update, no events and no map update.
			if (Monitor.TryEnter(_LockObject, 50))
			{
				try
				{
					// Sunrise and sunset are computed only while GeolocatorEventsCount is still
					// zero.
					if (GeolocatorEventsCount == 0)
						GetSunriseSunset(aleLoc, DateTimeOffset.Now);

					NewLocation(aleLoc);

					RaiseStateChangedEvent(TrackingSystemEventType.NewLocationReceived, aleLoc);

					// Copies the bearing computed by NewLocation into the Android Location, so the
					// map gets the same heading.
					loc.Bearing = aleLoc.BearingDegrees;

					// Read under the lock so the MapUpdate event, raised after release, carries a
					// value consistent with this fix.
					averageHeading = AverageHeading;

					update = true;
				}
				finally
				{
					Monitor.Exit(_LockObject);
				}
			}

			if (update)
			{
				MapSource.RaiseOnLocationChangedEvent(loc);
				RaiseMapUpdateEvent(aleLoc, averageHeading);
			}
		}

		public void OnGpsStatusChanged(object sender, ServiceGpsStatusChangedEventArgs e)
		{
			// Starts the check interval at the first status report of the current run, so the
			// first no-signal check comes NO_SIGNAL_INTERVAL later.
			if (_LastStatusChange < StartTime)
				_LastStatusChange = e.Timestamp;

			if (e.Timestamp.Subtract(_LastStatusChange).TotalSeconds >= NO_SIGNAL_INTERVAL)
			{
				AleLocation loc;
				if ((loc = LastGPSLocation) != null)
				{
					// Signal counts as lost only when the last GPS fix arrived, by device clock,
					// more than NO_SIGNAL_INTERVAL before this report. Example: a report at
					// 12:00:10 after a fix at 12:00:04 is a 6 s gap. With no GPS fix yet, nothing
					// is flagged.
					if (e.Timestamp.Subtract(loc.LocalTimestamp).TotalSeconds > NO_SIGNAL_INTERVAL)
					{
						Monitor.Enter(_LockObject);
						try
						{
							NoGPSSignal = true;

							UpdateViewModels(0);
						}
						finally
						{
							Monitor.Exit(_LockObject);
						}

						// Moves the map to the last GPS position, tagged as a network location
						// without accuracy.
						var networkLocation = new Location(LocationManager.NetworkProvider);
						networkLocation.Latitude = loc.Latitude;
						networkLocation.Longitude = loc.Longitude;

						MapSource.RaiseOnLocationChangedEvent(networkLocation);

						RaiseStateChangedEvent(TrackingSystemEventType.NoSignalDetected, null);
					}
				}

				_LastStatusChange = e.Timestamp;
			}
		}

		public void OnProviderDisabled(object sender, ProviderDisabledEventArgs e)
		{
			// Whatever provider name is reported, both flags are set under the lock before
			// subscribers hear ProviderDisabled.
			Monitor.Enter(_LockObject);
			try
			{
				NoGPSSignal = true;
				LocationProviderDisabled = true;

				UpdateViewModels(0);
			}
			finally
			{
				Monitor.Exit(_LockObject);
			}

			RaiseStateChangedEvent(TrackingSystemEventType.ProviderDisabled, null);
		}

		public void OnNextTimerInterval(object sender, int e)
		{
			Monitor.Enter(_LockObject);
			try
			{
				// e is a tick counter. Every 30th tick recomputes sunrise and sunset from the last
				// known location, which may be null. Other ticks only recompute DayTime, which is
				// true strictly between Sunrise and Sunset in local time.
				if (e % 30 == 0)
					GetSunriseSunset(LastKnownLocation, DateTimeOffset.Now);
				else
				{
					var curDate = DateTime.Now;
					DayTime = curDate > Sunrise && curDate < Sunset;
				}

				UpdateViewModels(4);
			}
			finally
			{
				Monitor.Exit(_LockObject);
			}
		}

		public void OnRealtimeSourceCommunicationCompleted(object sender, CommunicationCompletedEventArgs e)
		{
			// Any status other than Failed clears the failure flag; this handler does not take the
			// lock.
			DynamicDataFail = e.Status == CommunicationStatus.Failed;

			UpdateViewModels(2);
		}

		public void ResetState()
		{
			// Besides the base reset, it lets the next GPS status report restart the check
			// interval. It also lets the next realtime query with a location use the medium range
			// again.
			base.ResetState();

			_LastStatusChange = DateTimeOffset.MinValue;

			if (RealtimeSource != null)
				RealtimeSource.FirstRealtimeRequestSuccess = false;
		}

		protected void RaiseStateChangedEvent(TrackingSystemEventType eventType, AleLocation newLocation)
		{
			var evt = StateChanged;
			if (evt != null)
			{
				var e = new TrackingSystemStateChangedEventArgs();
				e.EventType = eventType;
				e.NewLocation = newLocation;

				e.TrackingSystem = this;

				// Handlers run one by one, from a snapshot of the list, on the caller's thread,
				// and share one args object. A handler that throws stops the later ones.
				foreach (EventHandler<TrackingSystemStateChangedEventArgs> handler in evt.GetInvocationList())
					handler(this, e);
			}
		}

		protected void RaiseMapUpdateEvent(AleLocation newLocation, double averageHeading)
		{
			var evt = MapUpdate;
			if (evt != null)
			{
				var e = new TrackingSystemMapUpdateEventArgs();
				e.NewLocation = newLocation;
				e.AverageHeading = averageHeading;

				e.TrackingSystem = this;

				foreach (EventHandler<TrackingSystemMapUpdateEventArgs> handler in evt.GetInvocationList())
					handler(this, e);
			}
		}

		public AverageSpeedSection GetAverageSpeedSection(Guid id)
		{
			// Returns null when no section has this id.
			return AverageSpeedSections.FirstOrDefault(avs => avs.Id == id);
		}
		public AverageSpeedSection StartAverageSpeedSection(Guid id, AleLocation location, double totalDistance)
		{
			// An existing section is reset to the location and given the new distance. Otherwise a
			// new section is appended, starting at the location's timestamp and Kalman speed with
			// nothing covered yet.
			AverageSpeedSection section = GetAverageSpeedSection(id);
			if (section != null)
			{
				section.Reset(location);
				section.TotalDistance = totalDistance;
			}
			else
				AverageSpeedSections.Add(section = new AverageSpeedSection() { Id = id, TimeStart = location.Timestamp, TotalDistance = totalDistance, DistanceCovered = 0.0, AverageSpeed = location.KalmanSpeed });

			return section;
		}
		public bool StopAverageSpeedSection(Guid id)
		{
			// Never removes a section whose id equals this tracking system's own Id. Returns true
			// only if at least one section was removed.
			return id != Id && AverageSpeedSections.RemoveAll(avs => avs.Id == id) != 0;
		}
		public void ResetGlobalAverageSpeed(AleLocation location)
		{
			// A null location leaves the global average unchanged.
			if (location != null)
				ResetAverageGlobal(location.Timestamp, location.KalmanSpeed);
		}
		public void DisplaySectionFirst(Guid id)
		{
			// Swaps the section with this id into first place. The list must not be empty, and an
			// unknown id leaves the order as it is.
			if (AverageSpeedSections[0].Id != id)
			{
				int index = AverageSpeedSections.FindIndex(avs => avs.Id == id);
				if (index >= 0)
				{
					var temp = AverageSpeedSections[0];
					AverageSpeedSections[0] = AverageSpeedSections[index];
					AverageSpeedSections[index] = temp;
				}
			}
		}
	}
}
