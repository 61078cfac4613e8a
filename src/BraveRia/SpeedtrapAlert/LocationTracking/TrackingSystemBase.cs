/*
 * Turns a stream of location fixes into a smoothed speed, a corrected heading and running distance
 * totals, and tracks day or night for the current position. NewLocation is the entry point. It
 * filters out unusable fixes and derives distance, heading and, when the fix has none, speed from
 * the previous fix. It then rejects implausible heading jumps with HeadingCorrectionByGeometry,
 * smooths speed through a Kalman step and appends the fix through the LastGPSLocation setter. The
 * helper methods read the short _Locations window and the sparser _LocationsHistory trail, so they
 * depend on NewLocation having filled those lists in order. After every fix, accepted or not, it
 * tries a dynamic data reload, raises NewLocationReceived and notifies view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BraveRia.Mvvm;
using BraveRia.AleStats;
using BraveRia.Spherical;

namespace BraveRia.SpeedtrapAlert.LocationTracking
{
	public abstract class TrackingSystemBase : ModelDataContext
	{
		protected const double EPSILON = 1e-8;
		protected const double UNIFORM_SPEED_SLOPE = 1.25; // percent per second, 0.000347 percent per ms - uniform speed change slope
		/// <summary>
		/// Besides time-interval tolerance, the same 0.1 serves as the relative speed deviation
		/// limit in the speed estimators and as the initial Kalman covariance.
		/// </summary>
		public const double TIMEINTERVAL_DEVIATION = 0.1; // 10% deviation in time interval is allowed

		/// <summary>
		/// Speed thresholds are in km/h and are compared with MeasuredSpeed and KalmanSpeed values.
		/// </summary>
		public const double ZERO_SPEED = 1.0;
		public const double LOW_SPEED = 5.0;
		public const double MEDIUM_SPEED = 40.0;
		public const double HIGH_SPEED = 60.0;
		public const double HIGHWAY_SPEED = 80.0;

		public const double CAR_TURNING_RADIUS = 6.0; // m
		public const double GRAVITY = 9.81; // 9.81 m/s^2
		public const double DYNAMIC_DATA_DISTANCE_RELOAD = 2000.0; // m

		public const double HISTORY_LOCATIONS_INTERVAL = 25.0; // m
		/// <summary>
		/// Allowed distance of intermediate history points from the straight section in
		/// TestStraightMovement; it is divided by Geomath.EarthRadius before being compared with
		/// TestSection's result.
		/// </summary>
		public const double STRAIGHT_LINE_DEVIATION = 25.0; // m

		public const int HISTORY_LOCATIONS_MAX_LENGTH = 24;

		/// <summary>
		/// _Locations grows to LOCATIONS_MAX_LIST_LENGTH and is then trimmed to
		/// LOCATIONS_MAX_REQUIRED; the estimators read only the newest LOCATIONS_MIN_REQUIRED or
		/// LOCATIONS_SHORT_INTERVAL entries.
		/// </summary>
		public const int LOCATIONS_MAX_LIST_LENGTH = 20;
		public const int LOCATIONS_MIN_REQUIRED = 5;
		public const int LOCATIONS_MAX_REQUIRED = 10;
		public const int LOCATIONS_SHORT_INTERVAL = 3;

		public const double KPH_TO_MPH = 0.621427; // 1 kph in miles

		public double Speed { get; protected set; }
		public double Heading { get; protected set; }
		public double AverageHeading { get; protected set; }
		/// <summary>
		/// NewLocation sets this to the correction code of the last fix: 0 none, -1 heading
		/// replaced by the straight-line azimuth, 1 to 3 new heading rejected.
		/// </summary>
		public int HeadingCorrection { get; set; }
		/// <summary>
		/// -1 before any fix, 0 after only rejected fixes, then a count of accepted fixes from 1;
		/// the first-fix branch runs while it is 0 or below.
		/// </summary>
		public int ValidLocationsNumber { get; set; }

		public bool NoGPSSignal { get; set; }
		public bool LocationProviderDisabled { get; set; }
		public bool DynamicDataFail { get; set; }

		public int GeolocatorEventsCount { get; set; }
		protected List<AleLocation> _Locations = new List<AleLocation>(LOCATIONS_MAX_LIST_LENGTH);
		public List<AleLocation> Locations { get { return _Locations; } }
		protected List<AleLocation> _LocationsHistory = new List<AleLocation>(HISTORY_LOCATIONS_MAX_LENGTH);

		public double GeolocatorPolling { get; set; }
		public DateTime StartTime { get; set; }
		public double TotalDistanceFromStart { get; protected set; }

		public AleLocation LastAcquiredLocation { get; set; }
		public AleLocation LastValidGPSLocation { get; protected set; }
		public AleLocation FirstGPSLocation { get; protected set; }

		protected AleLocation _LastGPSLocation;
		public AleLocation LastGPSLocation
		{
			get { return _LastGPSLocation; }
			set
			{
				_LastGPSLocation = value;
				// The incoming fix must not be null; a fix flagged IgnorePosition is still
				// appended but does not become LastValidGPSLocation.
				if(!_LastGPSLocation.IgnorePosition)
				{
					LastValidGPSLocation = _LastGPSLocation;
				}
				// When the list is full, the oldest entries are dropped down to
				// LOCATIONS_MAX_REQUIRED before adding, so 20 entries become 10 and then 11.
				if (_Locations.Count >= LOCATIONS_MAX_LIST_LENGTH) _Locations.RemoveRange(0, _Locations.Count - LOCATIONS_MAX_REQUIRED);
				_Locations.Add(value);
			}
		}

		public AleLocation FirstInLocationHistory
		{
			get
			{
				if (_LocationsHistory.Count == 0)
					return null;
				return _LocationsHistory[0];
			}
		}

		public double AverageGlobal
		{
			get
			{
				// Sections are matched on Id, which stays Guid.Empty unless a derived class sets
				// it; with no matching section the result is 0.
				var aas = AverageSpeedSections.FirstOrDefault(a => a.Id == Id);
				if (aas == null)
					return 0.0;
				return aas.AverageSpeed;
			}
		}

		public Guid Id { get; protected set; } = Guid.Empty;
		/// <summary>
		/// -1 means no load has happened yet, which forces the first reload; NewLocation adds each
		/// step's distance through InterlockedAddDouble.
		/// </summary>
		public double DistanceFromDynamicDataLoad = -1.0;
		/// <summary>
		/// Gate for LoadRealtimes: only the value 1 lets a load start, 2 marks a load in progress,
		/// and the default 0 blocks loading.
		/// </summary>
		public int LoadDynamicDataStatus;
		public DateTime TimeOfDynamicDataLoad = DateTime.MinValue;

		public DateTime Sunrise { get; protected set; } = DateTime.MinValue;
		public DateTime Sunset { get; protected set; } = DateTime.MaxValue;
		public bool DayTime { get; protected set; } = true;
		public bool IncreasedDayTime { get; protected set; } = true;

		public List<AverageSpeedSection> AverageSpeedSections { get; protected set; } = new List<AverageSpeedSection>();

		public event EventHandler<AleLocation> NewLocationReceived;

		public TrackingSystemBase()
		{
			HeadingCorrection = 0;
			ValidLocationsNumber = -1;
			GeolocatorEventsCount = 0;
			GeolocatorPolling = 1.0;
			LocationProviderDisabled = false;
			NoGPSSignal = true;
			DynamicDataFail = false;
			StartTime = DateTime.UtcNow;
		}

		/// <summary>
		/// Lock-free add for a double. The first CompareExchange guesses that the stored value is
		/// 0.0; on a mismatch it returns the real value, which becomes the next guess, until the
		/// swap succeeds. Returns the sum that was written.
		/// </summary>
		public static double InterlockedAddDouble(ref double location1, double value)
		{
			double newCurrentValue = 0.0;
			double currentValueDouble, newValueDouble;
			do
			{
				currentValueDouble = newCurrentValue;
				newValueDouble = currentValueDouble + value;
				newCurrentValue = Interlocked.CompareExchange(ref location1, newValueDouble, currentValueDouble);
			}
			while (newCurrentValue != currentValueDouble);
			return newValueDouble;
		}

		/// <summary>
		/// Number of oldest _Locations entries to skip so that only the newest required remain: 12
		/// entries with required 5 give 7. A zero or negative required falls back to 5, and short
		/// lists give 0.
		/// </summary>
		protected int ToSkipToRequiredLocations(int required = LOCATIONS_MIN_REQUIRED)
		{
			if (required <= 0) required = LOCATIONS_MIN_REQUIRED;
			if (_Locations.Count <= required) return 0;
			return _Locations.Count - required;
		}

		/// <summary>
		/// Walks back from the newest stored fix while its interval differs from pollingTime by at
		/// least 10%, adding those distances and intervals to the new step's. It returns their
		/// ratio converted from per-second to km/h. With 1 s polling, intervals outside 0.9–1.1 s
		/// are averaged together.
		/// </summary>
		protected double AverageSpeedForInvalidPoints(double distance, double interval, double pollingTime)
		{
			double distanceFromFix = distance;
			double intervalFromFix = interval;
			for (int i = _Locations.Count - 1; i >= 0 && Math.Abs(_Locations[i].TimeInterval - pollingTime) >= pollingTime * TIMEINTERVAL_DEVIATION; i--)
			{
				distanceFromFix += _Locations[i].Distance;
				intervalFromFix += _Locations[i].TimeInterval;
			}
			return (distanceFromFix * 3.6 / intervalFromFix); // kph
		}

		/// <summary>
		/// Returns -1 unless a fix above 20 km/h differs by more than 10% from the newest stored
		/// Kalman speed. It extrapolates the KalmanSpeed trend of the last five stored fixes to the
		/// new timestamp. If the measurement misses that estimate by more than 10%, the combined
		/// jump exceeds 0.4 (0.2 at HIGHWAY_SPEED and above), the product of this and the previous
		/// change is under 0.04, and the last Kalman speed is positive, it returns the trend over
		/// the last three fixes, floored at 0. _Locations must not be empty.
		/// </summary>
		protected double EvaluateBetterSpeed(AleLocation newLocation)
		{
			double speed = -1.0;
			if (newLocation.MeasuredSpeed <= 20.0) return speed;
			double newChange = SpeedChange(newLocation.MeasuredSpeed, 0);
			double absChange = Math.Abs(newChange);
			if(absChange <= 0.1) return speed;
			int start = ToSkipToRequiredLocations(LOCATIONS_MIN_REQUIRED);
			double timeInterval = newLocation.Timestamp.Subtract(_Locations[start].Timestamp).TotalSeconds;
			double poll = timeInterval / LOCATIONS_MIN_REQUIRED;

			double b;
			double estimated = _Locations.Skip(start).TrendLine((loc) => loc.KalmanSpeed, out b, poll) * timeInterval + b;
			if (estimated > 0.0) { estimated = Math.Abs(newLocation.MeasuredSpeed - estimated) / estimated; } else { estimated = 0.0; }
			if (estimated > TIMEINTERVAL_DEVIATION)
			{
				double changeThres = Speed < HIGHWAY_SPEED ? 0.4 : 0.2;
				if (estimated + absChange > changeThres && newChange * SpeedChange(LastGPSLocation.KalmanSpeed, 1) < 0.04 && LastGPSLocation.KalmanSpeed > 0)
				{
					start = ToSkipToRequiredLocations(LOCATIONS_SHORT_INTERVAL);
					timeInterval = newLocation.Timestamp.Subtract(_Locations[start].Timestamp).TotalSeconds;
					speed = _Locations.Skip(start).TrendLine((loc) => loc.KalmanSpeed, out b, poll) * timeInterval + b;
					if (speed < 0.0) speed = 0.0;
				}
			}
			return speed;
		}

		/// <summary>
		/// Kalman H factor for NewLocation: 1 unless the fix is above MEDIUM_SPEED and changes by
		/// more than 10%. The trend here is KalmanSpeed against seconds since the first of the last
		/// five fixes, followed by the same deviation and threshold tests as EvaluateBetterSpeed.
		/// If the last two stored fixes are not all speed-corrected, H becomes the measured speed
		/// over the last Kalman speed, e.g. 66 / 60 = 1.1.
		/// </summary>
		protected double EvaluateKalmanH(AleLocation newLocation)
		{
			int start;
			double h = 1.0;
			if (newLocation.MeasuredSpeed <= MEDIUM_SPEED) return h;
			double newChange = SpeedChange(newLocation.MeasuredSpeed, 0);
			double absChange = Math.Abs(newChange);
			if (absChange <= 0.1) return h;

			double b;
			start = ToSkipToRequiredLocations(LOCATIONS_MIN_REQUIRED);
			double timeInterval = newLocation.Timestamp.Subtract(_Locations[start].Timestamp).TotalSeconds;
			double estimated = _Locations.Skip(start)
				.TrendLine((loc) => new Tuple<double, double>(loc.Timestamp.Subtract(_Locations[start].Timestamp).TotalSeconds, loc.KalmanSpeed), out b) * timeInterval + b;
			if (estimated > 0.0) { estimated = Math.Abs(newLocation.MeasuredSpeed - estimated) / estimated; } else { estimated = 0.0; }
			if (estimated > TIMEINTERVAL_DEVIATION)
			{
				double changeThres = Speed < HIGHWAY_SPEED ? 0.4 : 0.2;
				if (estimated + absChange > changeThres && newChange * SpeedChange(LastGPSLocation.MeasuredSpeed, 1) < 0.04)
				{
					start = ToSkipToRequiredLocations(2);
					if (!_Locations.Skip(start).All((loc) => loc.SpeedCorrection) && LastGPSLocation.KalmanSpeed > 0.0)
					{
						h = newLocation.MeasuredSpeed / LastGPSLocation.KalmanSpeed;
					}
				}
			}
			return h;
		}

		/// <summary>
		/// Relative change of speed against the stored Kalman speed backOfs entries from the
		/// newest: 66 against 60 gives 0.1. An empty list, an offset past its start or a reference
		/// below ZERO_SPEED all give 1.0, which counts as a large change.
		/// </summary>
		protected double SpeedChange(double speed, int backOfs)
		{
			if (_Locations.Count == 0 || backOfs >= _Locations.Count) return 1.0;
			var previousSpeed = _Locations[_Locations.Count - backOfs - 1].KalmanSpeed;
			if (previousSpeed < ZERO_SPEED) return 1.0;
			else return (speed - previousSpeed) / previousSpeed;
		}

		/// <summary>
		/// Returns the azimuth from the oldest of the last eight history points to location when
		/// the trail looks straight, otherwise -1. The six inner points must lie within
		/// STRAIGHT_LINE_DEVIATION of the section between the first and last points and must move
		/// strictly farther from its start. The location must also be within its AllowedDeviation
		/// of that section.
		/// </summary>
		protected double TestStraightMovement(AleLocation location)
		{
			if (_LocationsHistory.Count < 8) return -1.0;
			int start = _LocationsHistory.Count - 8;
			int end = start + 8 - 1;
			var cs = _LocationsHistory[start];
			var ce = _LocationsHistory[end];

			double lastDistToSection = -1.0;
			for (int i = start + 1; i < end; i++)
			{
				double currDist = _LocationsHistory[i].TestSection(cs, ce);
				if (!(currDist >= 0.0 && currDist <= STRAIGHT_LINE_DEVIATION / Geomath.EarthRadius))
					return -1.0;
				double d = _LocationsHistory[i].DistanceTo(cs);
				if (d <= lastDistToSection)
					return -1.0;
				lastDistToSection = d;
			}

			if (!(Math.Abs(location.TestSection(cs, ce)) <= location.AllowedDeviation / Geomath.EarthRadius))
				return -1.0;

			return cs.AzimuthTo(location);
		}

		/// <summary>
		/// Decides whether a newly derived heading can be trusted and returns either it or the
		/// previous heading, with correction reporting why: codes 1 to 3 reject it, -1 replaces it
		/// with the straight-line azimuth, and 0 keeps it.
		/// </summary>
		protected double HeadingCorrectionByGeometry(double newHeading, double heading, AleLocation location, double distance,
			double timeInterval, out int correction)
		{
			correction = 0;
			// Below 9 km/h, or with no distance or time, the previous heading is returned and
			// correction stays 0.
			if (Math.Abs(distance) < EPSILON || timeInterval < EPSILON || (location.HasSpeed && location.MeasuredSpeed < 9.0)) return heading; // stay put or (much) too slow to update the heading
			double headingDiff = Math.Abs(newHeading.HeadingsDiff(heading));
			// Changes below one degree pass unchanged.
			if (headingDiff < Math.PI / 180.0) return newHeading;               // no significance
			// Movement shorter than the fix accuracy rejects turns over 10° when accuracy exceeds
			// 15, and over 5° otherwise.
			if (distance < location.Accuracy)									// compare distance to location accuracy
			{
				if (headingDiff > (location.Accuracy > 15.0 ? Math.PI / 18.0 : Math.PI / 36.0))
				{
					correction = 3;
					return heading; // minor movement & damn inaccurate bearing
				}
			}

			// minRad is the tightest turn at this speed for one g of lateral acceleration, e.g. 20
			// per second gives 400 / 9.81 ≈ 40.8, floored at 6.
			double speed = distance / timeInterval;
			double minRad = (speed * speed) / GRAVITY;
			if (minRad < CAR_TURNING_RADIUS) minRad = CAR_TURNING_RADIUS;       // Theoretically min possible well-banked race track turning radius
			double c;
			// values up to 90 regular (unchanged), over 90 might mean that movement is not along the GPS line anymore and needs corrections
			if (headingDiff <= Math.PI / 2.0)
			{
				double cosDiff = Math.Cos(headingDiff);
				// Chord length needed to turn by headingDiff on a circle slightly wider than
				// minRad; a step shorter than this cannot have turned that far. With minRad 6 and
				// a 30° turn: 2 × 8 × 0.5 / 1.75 ≈ 4.6.
				double dchord = 2.0 * (minRad + 2.0) * Math.Sin(headingDiff) / (1.0 + cosDiff * cosDiff);
				if (distance < dchord) correction = 1;
				else if ((location.HasSpeed && location.MeasuredSpeed < MEDIUM_SPEED && headingDiff > Math.PI / 18.0))
				{
					// Slow turns sharper than 10° are checked against the history trail, and a
					// straight trail replaces the heading with its azimuth.
					c = TestStraightMovement(location);
					if (c >= 0.0)
					{
						correction = -1;
						newHeading = c;
					}
				}
			}
			else
			{
				double h, cfHeight, forwardShift;
				// In this branch, steps shorter than twice minRad or intervals of 2 s or less
				// leave cfHeight at 0 and so give correction 2.
				if (distance >= minRad * 2.0 && timeInterval > 2.0)
				{
					headingDiff = Math.PI - headingDiff; // we need angle difference on the other side of the line
					if (Math.Abs(headingDiff) < EPSILON) return newHeading;
					double cosDiff = Math.Cos(headingDiff);
					double h1 = Math.Sqrt(distance * distance / (cosDiff * cosDiff) + minRad * minRad);     // hypotenuse
					forwardShift = distance * Math.Tan(headingDiff);                                 // forward shift for a moving from a point to a line
					cfHeight = minRad - forwardShift + h1 * Math.Sin(headingDiff + Math.Asin(minRad / h1)); // circlefit circle VERY approximate maths (Asin(minRad / h1) is angle correction)
					if (Math.Abs(cfHeight) > EPSILON) cfHeight = (h1 * h1 + forwardShift * forwardShift - minRad * minRad - 2.0 * h1 * forwardShift * Math.Sin(headingDiff + Math.Asin(minRad / h1))) / (2.0 * cfHeight);
					else cfHeight = 12.0;                   // circlefit circle is far away from a line, only rough possible - do nothing
				}
				else cfHeight = 0.0;
				// An estimated circle-fit height under 6 also rejects the turn.
				if (cfHeight < 6) correction = 2;
			}
			// Positive codes return the previous heading; -1 and 0 return newHeading, which -1 has
			// already replaced.
			if (correction > 0) return heading;
			return newHeading;
		}

		// return true if day/night state has changed
		public bool GetSunriseSunset(IGeoCoordinate location, DateTimeOffset date)
		{
			(Sunrise, Sunset) = location.NearestSunriseSunset(date);
			var cDate = date.DateTime;
			bool oldDayTime = DayTime;
			// DayTime compares the offset's DateTime part directly with the returned Sunrise and
			// Sunset values. When sunset comes before sunrise (a window that wraps past midnight)
			// the test uses OR instead of AND.
			DayTime = Sunset >= Sunrise ? cDate > Sunrise && cDate < Sunset : cDate > Sunrise || cDate < Sunset;
			// MinValue and MaxValue act as markers for no value, in which case the widened window
			// simply copies DayTime.
			if (Sunrise != DateTime.MaxValue && Sunrise != DateTime.MinValue)
			{
				// IncreasedDayTime widens daytime by one hour on each side, wrapping the same way.
				if (Sunset >= Sunrise) IncreasedDayTime = cDate > Sunrise.AddHours(-1) && cDate < Sunset.AddHours(1);
				else IncreasedDayTime = cDate > Sunrise.AddHours(-1) || cDate < Sunset.AddHours(1);
			}
			else IncreasedDayTime = DayTime;
			return oldDayTime != DayTime;
		}

		/// <summary>
		/// Acts only once more than one fix has been accepted, and restarts the section matching
		/// Id.
		/// </summary>
		public void ResetAverageGlobal(DateTime timeStart, double speed)
		{
			if (ValidLocationsNumber > 1)
			{
				var aas = AverageSpeedSections.FirstOrDefault(a => a.Id == Id);
				if (aas != null) aas.Reset(timeStart, speed);
			}
		}

		/// <summary>
		/// Returns tracking to its pre-fix state; FirstGPSLocation, Id, LoadDynamicDataStatus and
		/// the sunrise and day/night values are left as they are.
		/// </summary>
		public void ResetState()
		{
			if (_Locations != null)
				_Locations.Clear();
			else
				_Locations = new List<AleLocation>(LOCATIONS_MAX_LIST_LENGTH);
			if (_LocationsHistory != null)
				_LocationsHistory.Clear();
			else
				_LocationsHistory = new List<AleLocation>(HISTORY_LOCATIONS_MAX_LENGTH);
			if (AverageSpeedSections != null)
				AverageSpeedSections.Clear();
			else
				AverageSpeedSections = new List<AverageSpeedSection>();

			Speed = 0.0;
			Heading = 0.0;
			AverageHeading = 0.0;
			_LastGPSLocation = null;
			LastAcquiredLocation = null;
			LastValidGPSLocation = null;
			HeadingCorrection = 0;
			ValidLocationsNumber = -1;
			GeolocatorEventsCount = 0;
			NoGPSSignal = true;
			DistanceFromDynamicDataLoad = -1.0;
			TimeOfDynamicDataLoad = DateTime.MinValue;
			StartTime = DateTime.UtcNow;
			TotalDistanceFromStart = 0.0;
		}

		protected virtual bool DynamicDataLoad(AleLocation newLocation)
		{
			return true;
		}

		public void LoadRealtimes(AleLocation location, bool forceLoad)
		{
			// Moving the gate from 1 to 2 lets one caller load at a time, and others return at
			// once. A reload runs when none has happened, more than DYNAMIC_DATA_DISTANCE_RELOAD
			// was travelled, more than five minutes passed, or forceLoad is set. Only a successful
			// DynamicDataLoad resets the distance and time.
			if (Interlocked.CompareExchange(ref LoadDynamicDataStatus, 2, 1) == 1)
			{
				var cTime = DateTime.UtcNow;
				if ((DistanceFromDynamicDataLoad < 0.0 || DistanceFromDynamicDataLoad > DYNAMIC_DATA_DISTANCE_RELOAD
					|| cTime.Subtract(TimeOfDynamicDataLoad).TotalMinutes > 5.0) || forceLoad)
					if (DynamicDataLoad(location))
					{ DistanceFromDynamicDataLoad = 0.0; TimeOfDynamicDataLoad = cTime; }
				LoadDynamicDataStatus = 1;
			}
		}

		public bool NewLocation(AleLocation newLocation)
		{
			GeolocatorEventsCount++;
			HeadingCorrection = 0;
			LastAcquiredLocation = newLocation;
			NoGPSSignal = !newLocation.IsValidPosition;
			LocationProviderDisabled = false;
			double timeInterval;
			bool result = false;
			if (newLocation.IsValidPosition)
			{
				// During the first five events a fix needs IsGoodPosition; after that any valid
				// fix is accepted.
				if (GeolocatorEventsCount > 5 || newLocation.IsGoodPosition)
				{
					int corr = 0;
					double heading = 0.0;
					double distanceDiff = 0.0;
					bool emulateSpeed, newLocationHasSpeed;
					double polling;
					AleLocation prev_loc;
					double headingDistance;
					newLocationHasSpeed = newLocation.HasSpeed;
					emulateSpeed = !newLocationHasSpeed;

					// skip 1st fix
					if (ValidLocationsNumber > 0)
					{
						polling = GeolocatorPolling;
						prev_loc = LastGPSLocation;
						// A fix carrying its own heading uses it; otherwise the azimuth from the
						// previous fix is taken.
						if (newLocation.HasHeading)
						{
							distanceDiff = prev_loc.DistanceTo(newLocation);
							heading = newLocation.Heading;
						}
						else
						{
							distanceDiff = prev_loc.DistanceAndAzimuthTo(newLocation, out heading);
						}
						DateTime timestamp = newLocation.Timestamp;
						TimeSpan elapsed = timestamp.Subtract(prev_loc.Timestamp);
						timeInterval = elapsed.TotalSeconds;
						// Without a device speed, speed is distance over time in km/h; at polling
						// of 1 s or less, an irregular interval switches to
						// AverageSpeedForInvalidPoints.
						if (emulateSpeed)
						{
							if (polling <= 1.0)
							{
							    timestamp = newLocation.Timestamp;
								elapsed = timestamp.Subtract(prev_loc.Timestamp);
								if (Math.Abs(elapsed.TotalSeconds - polling) >= polling * TIMEINTERVAL_DEVIATION)
									newLocation.MeasuredSpeed = AverageSpeedForInvalidPoints(distanceDiff, timeInterval, polling); // kph, time interval is not stable
								else newLocation.MeasuredSpeed = distanceDiff * 3.6 / timeInterval; // kph, 1 s polling
							}
							else newLocation.MeasuredSpeed = distanceDiff * 3.6 / timeInterval; // kph, 1 s polling
						}
						newLocation.Distance = distanceDiff;
						newLocation.TimeInterval = timeInterval;

						// On the second accepted fix, the first one receives the heading and speed
						// it could not have on its own.
						if (ValidLocationsNumber == 1)
						{
							_Locations[0].Heading = heading;
							_Locations[0].KalmanSpeed = newLocation.MeasuredSpeed;
							_Locations[0].MeasuredSpeed = newLocation.MeasuredSpeed;
							Speed = newLocation.MeasuredSpeed;
							Heading = heading;
						}

						// When the previous fix was rejected, heading and interval are measured
						// from the last valid fix instead, while distanceDiff still comes from the
						// previous fix.
						if (prev_loc.IgnorePosition)
						{
							prev_loc = LastValidGPSLocation;
							headingDistance = prev_loc.DistanceAndAzimuthTo(newLocation, out heading);
							timestamp = newLocation.Timestamp;
							elapsed = timestamp.Subtract(prev_loc.Timestamp);
							timeInterval = elapsed.TotalSeconds;
						}
						else headingDistance = distanceDiff;

						// HEADING CORRECTION
						newLocation.Heading = HeadingCorrectionByGeometry(heading, Heading, newLocation, headingDistance, timeInterval, out corr);
						// A rejected heading marks this fix IgnorePosition, so later fixes measure
						// heading from the last valid one.
						newLocation.IgnorePosition = corr > 0;

						// movements must correspond to GPS fix points vector, apply a penalty if something goes wrong
						if (corr != 0 && newLocation.MeasuredSpeed < LOW_SPEED) // 5 kmh
						{
							// Below 5 km/h, a corrected fix keeps only the speed component along
							// the kept heading, e.g. 4 km/h with a 60° difference gives 2; under 1
							// km/h, or with code 2, it becomes 0.
							newLocation.MeasuredSpeed *= Math.Abs(Math.Cos(heading.HeadingsDiff(newLocation.Heading)));
							if (newLocation.MeasuredSpeed < ZERO_SPEED || corr == 2) // 1 kmh
								newLocation.MeasuredSpeed = 0;
						}

						// Must run before LastGPSLocation is replaced, because EvaluateKalmanH
						// compares with the newest stored fix, which has to still be the previous
						// one. Filtering is applied only to emulated speed; a device speed is used
						// as measured.
						newLocation.Kalman = new KalmanData(LastGPSLocation.Kalman.Covariance, Speed, 1.0, 1.0, 1.0, EvaluateKalmanH(newLocation));
						if (emulateSpeed)
						{
							newLocation.KalmanSpeed = newLocation.Kalman.NewValue(newLocation.MeasuredSpeed); // some filtering
						}
						else
						{
							newLocation.KalmanSpeed = newLocation.MeasuredSpeed;
						}

						LastGPSLocation = newLocation;
						Speed = newLocation.KalmanSpeed;
						Heading = newLocation.Heading;
						// Heading is averaged over the newest five fixes, cyclically over 0 to 2π,
						// so headings on either side of north do not cancel.
						AverageHeading = _Locations.Skip(ToSkipToRequiredLocations(LOCATIONS_MIN_REQUIRED)).AverageCyclic(l => l.Heading, 0.0, Math.PI * 2.0);
						HeadingCorrection = corr;

						InterlockedAddDouble(ref DistanceFromDynamicDataLoad, distanceDiff);
						foreach (var aas in AverageSpeedSections) aas.Update(distanceDiff, newLocation.Timestamp);
						TotalDistanceFromStart += distanceDiff;

						// update history
						if (corr <= 0)
						{
							// Only fixes whose heading was kept or straightened enter the history,
							// each at least HISTORY_LOCATIONS_INTERVAL past the previous entry,
							// dropping the oldest once 24 are held.
							int lastHistoryIndex = _LocationsHistory.Count;
							if(lastHistoryIndex == 0)
							{
								_LocationsHistory.Add(newLocation);
							}
							else if(_LocationsHistory[lastHistoryIndex - 1].DistanceTo(newLocation) >= HISTORY_LOCATIONS_INTERVAL){
								if (lastHistoryIndex >= HISTORY_LOCATIONS_MAX_LENGTH) _LocationsHistory.RemoveAt(0);
								_LocationsHistory.Add(newLocation);
							}
						}

						ValidLocationsNumber++;
					}
					else
					{
						// the first fix
						newLocation.Kalman = new KalmanData() { Covariance = TIMEINTERVAL_DEVIATION, Q = 1.0, R = 1.0, F = 1.0, H = 1.0 };
						// Sets the initial Kalman state and starts a fresh average-speed section
						// at this fix's time.
						LastGPSLocation = newLocation;
						FirstGPSLocation = newLocation;
						ValidLocationsNumber = 1;
						AverageSpeedSections.Add(new AverageSpeedSection()
						{
							Id = Id,
							AverageSpeed = 0.0,
							DistanceCovered = 0.0,
							TimeStart = newLocation.Timestamp
						});
					}


					result = true;
				}
			}

			if (!result)
			{
				// yet one more bogus fix
				newLocation.Timestamp = DateTime.UtcNow;
				// Rejected fixes get the current time and move ValidLocationsNumber from -1 to 0,
				// which still routes the next accepted fix to the first-fix branch.
				if (ValidLocationsNumber < 0) ValidLocationsNumber = 0;
			}

			// Runs for every fix, accepted or not.
			LoadRealtimes(newLocation, false);
			RaiseNewLocationReceivedEvent(newLocation);
			UpdateViewModels((int)TrackingSystemChangedValues.Live, null);

			return result;
		}

		protected void RaiseNewLocationReceivedEvent(AleLocation location)
		{
			// Copies the delegate first, so a handler removed concurrently cannot null it between
			// the check and the calls; handlers then run one by one in subscription order.
			var ev = NewLocationReceived;
			if (ev != null)
			{
				foreach (var invoker in ev.GetInvocationList())
				{
					((EventHandler<AleLocation>)invoker)(this, location);
				}
			}
		}
	}
}
