/*
 * Holds the live readings of a location fix (position, accuracy, altitude, speed, average speed,
 * heading and distances) and keeps a display string for each in the unit system reported by
 * RegionSystem. Each numeric setter passes the new value, the previous backing value and a ref to
 * the cached string to a Format helper. The helper rebuilds the string only when the rounded,
 * unit-converted value visibly changes. The setter then stores the value and raises notifications
 * for both the plain and the unit-suffixed text. Most helpers blank their string to null when
 * there is no usable fix. RefreshFormattedValues rebuilds every string at once after a unit switch
 * or when the signal returns.
 */
using System;

using Android.Locations;

using BraveRia.Mvvm;

namespace BraveRia.SpeedtrapAlert.ViewModel
{
	public class TrackingSystemViewModelBase : ViewModelBase
	{
		/// <summary>
		/// Tolerance for comparing values that are already rounded to display precision, so
		/// floating-point noise between two equal rounded numbers never counts as a change.
		/// </summary>
		protected const double EPSILON = 1e-10;
		/// <summary>
		/// Accuracy, altitude and distances are stored in metres and multiplied by these factors
		/// for the imperial systems; speed is scaled by KM_TO_MILES instead.
		/// </summary>
		protected const double METERS_TO_FEET = 3.28084;
		protected const double METERS_TO_YARDS = 1.093613;
		protected const double KM_TO_MILES = 0.621371;
		/// <summary>
		/// Feet and yards per mile, used to turn an already converted distance into the large unit.
		/// </summary>
		protected const double MILES_TO_FEET = 5280d;
		protected const double MILES_TO_YARDS = 1760d;
		public const string NO_VALUE = "--";

		/// <summary>
		/// Reads through RegionSystem, so RegionSystem must be assigned before this is read.
		/// </summary>
		public UnitsType Units
		{
			get
			{
				return RegionSystem.Units;
			}
		}

		protected int _GeolocatorEvents;
		/// <summary>
		/// When this is zero or below, the coordinate, accuracy, altitude and heading helpers blank
		/// their strings, and so does the speed helper unless it is formatting the average.
		/// </summary>
		public int GeolocatorEvents
		{
			get
			{
				return _GeolocatorEvents;
			}
			set
			{
				if (_GeolocatorEvents != value)
				{
					_GeolocatorEvents = value;
					NotifyPropertyChanged("GeolocatorEvents");
				}
			}
		}

		protected bool _NoGPSSignal;
		/// <summary>
		/// Only the change from true to false does extra work: every string is rebuilt and
		/// announced, so values blanked while the signal was missing reappear. Turning it on
		/// rebuilds nothing; affected strings blank the next time their setters run.
		/// </summary>
		public bool NoGPSSignal
		{
			get
			{
				return _NoGPSSignal;
			}
			set
			{
				if (_NoGPSSignal != value)
				{
					_NoGPSSignal = value;

					if (!_NoGPSSignal)
					{
						RefreshFormattedValues();

						NotifyPropertyChanged("AccuracyFormatted");
						NotifyPropertyChanged("AccuracyFullyFormatted");
						NotifyPropertyChanged("LongitudeFormatted");
						NotifyPropertyChanged("LatitudeFormatted");
						NotifyPropertyChanged("AltitudeFormatted");
						NotifyPropertyChanged("AltitudeFullyFormatted");
						NotifyPropertyChanged("SpeedFormatted");
						NotifyPropertyChanged("SpeedFullyFormatted");
						NotifyPropertyChanged("HeadingFormatted");
						NotifyPropertyChanged("HeadingCorrection");
					}
				}
			}
		}

		/// <summary>
		/// Supplies the unit system and the unit suffixes. Units, the fully formatted getters and
		/// every Format helper that gets past its blanking check dereference it, so it must be set
		/// before any of them run.
		/// </summary>
		public IRegionSystem RegionSystem { get; set; }

		protected bool _LocationProviderDisabled;
		/// <summary>
		/// When true, the coordinate, accuracy, altitude, heading and current speed helpers blank
		/// their strings.
		/// </summary>
		public bool LocationProviderDisabled { get; set; } = false;

		protected LocationProviderType _LocationProvider = LocationProviderType.Unknown;
		/// <summary>
		/// Altitude, heading and current speed are shown only while this is Satellite.
		/// </summary>
		public LocationProviderType LocationProvider { get; set; }
	
		protected bool _DynamicDataFail = false;
		public bool DynamicDataFail 
		{
			get
			{
				return _DynamicDataFail;
			}
			set
			{
				if(_DynamicDataFail != value)
				{
					_DynamicDataFail = value;
					NotifyPropertyChanged("DynamicDataFail");
				}
			}
		}

		public double Accuracy
		{
			get
			{
				return _Accuracy;
			}
			set
			{
				// The helper runs before the backing field is overwritten because it compares
				// against the previous value. Notifications go out only when the displayed text
				// changed, not on every raw update. The other numeric setters follow the same
				// order.
				var changed = FormatAccuracy(value, _Accuracy, ref _AccuracyFormatted);
				_Accuracy = value;
				if (changed)
				{
					NotifyPropertyChanged("AccuracyFormatted");
					NotifyPropertyChanged("AccuracyFullyFormatted");
				}
			}
		}
		protected double _Accuracy = 0;
		protected string _AccuracyFormatted;

		public double Longitude
		{
			get
			{
				return _Longitude;
			}
			set
			{
				var changed = FormatGeoCoordinate(value, _Longitude, ref _LongitudeFormatted);
				_Longitude = value;
				if (changed)
				{
					NotifyPropertyChanged("LongitudeFormatted");
				}
			}
		}
		protected double _Longitude;
		protected string _LongitudeFormatted;

		public double Latitude
		{
			get
			{
				return _Latitude;
			}
			set
			{
				var changed = FormatGeoCoordinate(value, _Latitude, ref _LatitudeFormatted);
				_Latitude = value;
				if (changed)
				{
					NotifyPropertyChanged("LatitudeFormatted");
				}
			}
		}
		protected double _Latitude;
		protected string _LatitudeFormatted;

		public double Altitude
		{
			get
			{
				return _Altitude;
			}
			set
			{
				var changed = FormatAltitude(value, _Altitude, ref _AltitudeFormatted);
				_Altitude = value;
				if (changed)
				{
					NotifyPropertyChanged("AltitudeFormatted");
					NotifyPropertyChanged("AltitudeFullyFormatted");
				}
			}
		}
		protected double _Altitude;
		protected string _AltitudeFormatted;

		public double Speed
		{
			get
			{
				return _Speed;
			}
			set
			{
				// Passing false keeps the current speed subject to the satellite, signal and
				// provider checks.
				var changed = FormatSpeed(value, _Speed, false, ref _SpeedFormatted);
				_Speed = value;
				if (changed)
				{
					NotifyPropertyChanged("SpeedFormatted");
					NotifyPropertyChanged("SpeedFullyFormatted");
				}
			}
		}
		protected double _Speed;
		protected string _SpeedFormatted;

		public double AverageSpeed
		{
			get
			{
				return _AverageSpeed;
			}
			set
			{
				// Passing true lets the average stay visible after the fix is lost, as long as at
				// least one geolocator event has been counted.
				var changed = FormatSpeed(value, _AverageSpeed, true, ref _AverageSpeedFormatted);
				_AverageSpeed = value;
				if (changed)
				{
					NotifyPropertyChanged("AverageSpeedFormatted");
					NotifyPropertyChanged("AverageSpeedFullyFormatted");
				}
			}
		}
		protected double _AverageSpeed;
		protected string _AverageSpeedFormatted;

		public double Heading
		{
			get
			{
				return _Heading;
			}
			set
			{
				var changed = FormatAngle(value, _Heading, ref _HeadingFormatted);
				_Heading = value;
				if (changed)
				{
					NotifyPropertyChanged("HeadingFormatted");
				}
			}
		}
		protected double _Heading;
		protected string _HeadingFormatted;

		public int HeadingCorrection
		{
			get
			{
				return _HeadingCorrection;
			}
			set
			{
				// RefreshFormattedValues can zero the backing field directly, bypassing this check
				// and its notification.
				if(_HeadingCorrection != value)
				{
					_HeadingCorrection = value;
					NotifyPropertyChanged("HeadingCorrection");
				}
			}
		}
		protected int _HeadingCorrection = 0;

		public double TotalDistance
		{
			get
			{
				return _TotalDistance;
			}
			set
			{
				var changed = FormatDistance(value, _TotalDistance, ref _TotalDistanceFormatted);
				_TotalDistance = value;
				if (changed)
				{
					NotifyPropertyChanged("TotalDistanceFormatted");
					NotifyPropertyChanged("TotalDistanceFullyFormatted");
				}
			}
		}
		protected double _TotalDistance;
		protected string _TotalDistanceFormatted;

		public double DistanceDelta
		{
			get
			{
				return _DistanceDelta;
			}
			set
			{
				var changed = FormatSmallDistance(value, _DistanceDelta, ref _DistanceDeltaFormatted);
				_DistanceDelta = value;
				if (changed)
				{
					NotifyPropertyChanged("DistanceDeltaFormatted");
					NotifyPropertyChanged("DistanceDeltaFullyFormatted");
				}
			}
		}
		protected double _DistanceDelta;
		protected string _DistanceDeltaFormatted;

		public DateTime StartTime
		{
			get
			{
				return _StartTime;
			}
			set
			{
				_StartTime = value;
				// The stored value is converted to local time and shown with the long time
				// pattern. The string and notification are refreshed on every assignment, even
				// when the value is unchanged.
				_StartTimeFormatted = _StartTime.ToLocalTime().ToString("T");
				NotifyPropertyChanged("StartTimeFormatted");
			}
		}
		protected DateTime _StartTime = DateTime.UtcNow;
		protected string _StartTimeFormatted;


		public bool DayTime
		{
			get
			{
				return _DayTime;
			}
			set
			{
				if (_DayTime != value)
				{
					_DayTime = value;
					NotifyPropertyChanged("DayTime");
				}
			}
		}
		protected bool _DayTime = true;


		public int AverageIsGrowing
		{
			get
			{
				return _AverageIsGrowing;
			}
			set
			{
				// Announces AverageSpeedFormatted rather than its own name, so bindings on the
				// average speed text are re-read when the trend changes.
				if (_AverageIsGrowing != value)
				{
					_AverageIsGrowing = value;
					NotifyPropertyChanged("AverageSpeedFormatted");
				}
			}
		}
		protected int _AverageIsGrowing = 0;

		public bool IncreasedDayTime { get; set; } = true;

		/* formatted */
		public string AccuracyFormatted
		{
			get
			{
				return _AccuracyFormatted;
			}
		}

		public string AccuracyFullyFormatted
		{
			get
			{
				// Returns null while the number is blank, so the unit suffix never appears on its
				// own.
				return string.IsNullOrEmpty(_AccuracyFormatted) ? null : _AccuracyFormatted + " " + RegionSystem.SmallDistanceUnits;
			}
		}

		public string LongitudeFormatted
		{
			get
			{
				return _LongitudeFormatted;
			}
		}

		public string LatitudeFormatted
		{
			get
			{
				return _LatitudeFormatted;
			}
		}

		public string AltitudeFormatted
		{
			get
			{
				return _AltitudeFormatted;
			}
		}

		public string AltitudeFullyFormatted
		{
			get
			{
				return string.IsNullOrEmpty(_AltitudeFormatted) ? null : _AltitudeFormatted + " " + RegionSystem.SmallDistanceUnits;
			}
		}

		public string SpeedFormatted
		{
			get
			{
				return _SpeedFormatted;
			}
		}

		public string SpeedFullyFormatted
		{
			get
			{
				return string.IsNullOrEmpty(_SpeedFormatted) ? null : _SpeedFormatted + " " + RegionSystem.SpeedUnits;
			}
		}

		public string AverageSpeedFormatted
		{
			get
			{
				return _AverageSpeedFormatted;
			}
		}

		public string AverageSpeedFullyFormatted
		{
			get
			{
				return string.IsNullOrEmpty(_AverageSpeedFormatted) ? null : _AverageSpeedFormatted + " " + RegionSystem.SpeedUnits;
			}
		}

		public string HeadingFormatted
		{
			get
			{
				return _HeadingFormatted;
			}
		}

		public string TotalDistanceFormatted
		{
			get
			{
				return _TotalDistanceFormatted;
			}
		}

		public string TotalDistanceFullyFormatted
		{
			get
			{
				// The suffix test repeats FormatDistance's threshold of more than 999 in the
				// display unit, so 1500 m reads as 1.50 with the large unit. A unit system outside
				// the three cases gets the number with no suffix.
				switch(RegionSystem.Units)
				{
					default:
						return _TotalDistanceFormatted;
					case UnitsType.Metric:
						return _TotalDistanceFormatted + " " + (_TotalDistance > 999 ? RegionSystem.LargeDistanceUnits : RegionSystem.SmallDistanceUnits);
					case UnitsType.Imperial1:
						return _TotalDistanceFormatted + " " + (_TotalDistance * METERS_TO_FEET > 999 ? RegionSystem.LargeDistanceUnits : RegionSystem.SmallDistanceUnits);
					case UnitsType.Imperial2:
						return _TotalDistanceFormatted + " " + (_TotalDistance * METERS_TO_YARDS > 999 ? RegionSystem.LargeDistanceUnits : RegionSystem.SmallDistanceUnits);
				}
			}
		}

		public string DistanceDeltaFormatted
		{
			get
			{
				return _DistanceDeltaFormatted;
			}
		}

		public string DistanceDeltaFullyFormatted
		{
			get
			{
				switch (RegionSystem.Units)
				{
					default:
						return _DistanceDeltaFormatted;
					case UnitsType.Metric:
						// The thresholds are the ones FormatSmallDistance uses to switch to the
						// large-unit number, so the suffix matches the number.
						return _DistanceDeltaFormatted + " " + (_DistanceDelta >= 1000 ? RegionSystem.LargeDistanceUnits : RegionSystem.SmallDistanceUnits);
					case UnitsType.Imperial1:
						return _DistanceDeltaFormatted + " " + (_DistanceDelta * METERS_TO_FEET >= 999 ? RegionSystem.LargeDistanceUnits : RegionSystem.SmallDistanceUnits);
					case UnitsType.Imperial2:
						return _DistanceDeltaFormatted + " " + (_DistanceDelta * METERS_TO_YARDS >= 999 ? RegionSystem.LargeDistanceUnits : RegionSystem.SmallDistanceUnits);
				}
			}
		}

		public string StartTimeFormatted
		{
			get
			{
				return _StartTimeFormatted;
			}
		}

		/// <summary>
		/// This is the contract shared by every Format helper. It returns true when the cached
		/// string was replaced, including when it is replaced by null, and a null or empty cache is
		/// always filled. Coordinates are compared at six decimals, so 51.1234561 followed by
		/// 51.1234563 keeps the old text.
		/// </summary>
		protected bool FormatGeoCoordinate(double newValue, double oldValue, ref string formatted)
		{
			if(LocationProviderDisabled || GeolocatorEvents <= 0)
			{
				// Blanking reports a change only when there was text to clear, so repeated updates
				// without a fix raise no notifications.
				var changed = formatted != null;
				formatted = null;
				return changed;
			}

			var result = string.IsNullOrEmpty(formatted) || Math.Abs(Math.Round(newValue, 6) - Math.Round(oldValue, 6)) > EPSILON;
			if (result)
			{
				formatted = newValue.ToString("F6");
			}

			return result;
		}

		protected bool FormatAccuracy(double newValue, double oldValue, ref string formatted)
		{
			if (LocationProviderDisabled || GeolocatorEvents <= 0)
			{
				var changed = formatted != null;
				formatted = null;
				return changed;
			}

			// Accuracy is compared in whole display units after conversion. For example, 10 m in
			// Imperial1 becomes 32.8084 ft and is shown as 33, while any other unit system keeps
			// metres.
			switch(RegionSystem.Units)
			{
				case UnitsType.Imperial1:
					oldValue = oldValue * METERS_TO_FEET;
					newValue = newValue * METERS_TO_FEET;
					break;
				case UnitsType.Imperial2:
					oldValue = oldValue * METERS_TO_YARDS;
					newValue = newValue * METERS_TO_YARDS;
					break;
			}
			var result = string.IsNullOrEmpty(formatted) || Math.Abs(Math.Round(newValue) - Math.Round(oldValue)) > EPSILON;
			if (result)
			{
				formatted = newValue.ToString("F0");
			}

			return result;
		}

		protected bool FormatAltitude(double newValue, double oldValue, ref string formatted)
		{
			// Altitude also needs a satellite provider with a signal, because the check includes
			// both conditions.
			if (LocationProviderDisabled || GeolocatorEvents <= 0 || NoGPSSignal || LocationProvider != LocationProviderType.Satellite)
			{
				var changed = formatted != null;
				formatted = null;
				return changed;
			}

			switch(RegionSystem.Units)
			{
				case UnitsType.Imperial1:
					oldValue = oldValue * METERS_TO_FEET;
					newValue = newValue * METERS_TO_FEET;
					break;
				case UnitsType.Imperial2:
					oldValue = oldValue * METERS_TO_YARDS;
					newValue = newValue * METERS_TO_YARDS;
					break;
			}
			var result = string.IsNullOrEmpty(formatted) || Math.Abs(Math.Round(newValue) - Math.Round(oldValue)) > EPSILON;
			if (result)
			{
				formatted = newValue.ToString("F0");
			}

			return result;
		}

		protected bool FormatSpeed(double newValue, double oldValue, bool ignoreLocation,ref string formatted)
		{
			// The satellite, signal and provider checks apply only when ignoreLocation is false or
			// no events have been counted. With ignoreLocation true and at least one event, the
			// value is always formatted.
			if(!ignoreLocation || GeolocatorEvents <= 0)
			if (LocationProvider != LocationProviderType.Satellite || NoGPSSignal || LocationProviderDisabled)
			{
				var changed = formatted != null;
				formatted = null;
				return changed;
			}

			// Both imperial systems scale by the kilometre-to-mile ratio, so 100 becomes 62.1371
			// and shows as 62.
			if (RegionSystem.Units == UnitsType.Imperial1 || RegionSystem.Units == UnitsType.Imperial2)
			{
				oldValue = oldValue * KM_TO_MILES;
				newValue = newValue * KM_TO_MILES;
			}
			var result = string.IsNullOrEmpty(formatted) || Math.Abs(Math.Round(newValue) - Math.Round(oldValue)) > EPSILON;
			if (result)
			{
				formatted = newValue.ToString("F0");
			}

			return result;
		}

		protected bool FormatAngle(double newValue, double oldValue, ref string formatted)
		{
			if (LocationProviderDisabled || GeolocatorEvents <= 0 || LocationProvider != LocationProviderType.Satellite || NoGPSSignal)
			{
				var changed = formatted != null;
				formatted = null;
				return changed;
			}

			// Heading is compared and shown in whole degrees, so a move from 90.2 to 90.4 keeps
			// the text.
			var result = string.IsNullOrEmpty(formatted) || Math.Abs(Math.Round(newValue) - Math.Round(oldValue)) > EPSILON;
			if (result)
			{
				formatted = newValue.ToString("F0");
			}

			return result;
		}

		/// <summary>
		/// This helper converts metres to the display unit. Above 999 it switches to the large
		/// unit, truncated rather than rounded to two decimals; otherwise it rounds to whole small
		/// units. The old value takes the same path, so the displayed numbers are compared. Metric
		/// 1234.5 m gives 123.45, truncated to 123 and divided by 100, which shows as 1.23.
		/// Imperial1 500 m gives 1640.42 ft, then 31.07 after the mile step, truncated to 31 and
		/// shown as 0.31.
		/// </summary>
		protected bool FormatDistance(double newValue, double oldValue, ref string formatted)
		{
			bool largeUnits = false;
			// A unit system outside the three cases leaves both values unrounded metres, formatted
			// with no decimals.
			switch (RegionSystem.Units)
			{
				case UnitsType.Metric:
					largeUnits = newValue > 999;
					if (largeUnits)
					{
						newValue = Math.Truncate(newValue / 10) / 100;
					}
					else
					{
						newValue = Math.Round(newValue);
					}

					if (oldValue > 999)
					{
						oldValue = Math.Truncate(oldValue / 10) / 100;
					}
					else
					{
						oldValue = Math.Round(oldValue);
					}
					break;
				case UnitsType.Imperial1:
					newValue = newValue * METERS_TO_FEET;
					oldValue = oldValue * METERS_TO_FEET;

					largeUnits = newValue > 999;
					if (largeUnits)
					{
						newValue = Math.Truncate(newValue * 100 / MILES_TO_FEET) / 100;
					}
					else
					{
						newValue = Math.Round(newValue);
					}

					if (oldValue > 999)
					{
						oldValue = Math.Truncate(oldValue * 100 / MILES_TO_FEET) / 100;
					}
					else
					{
						oldValue = Math.Round(oldValue);
					}
					break;
				case UnitsType.Imperial2:
					oldValue = oldValue * METERS_TO_YARDS;
					newValue = newValue * METERS_TO_YARDS;

					largeUnits = newValue > 999;
					if (largeUnits)
					{
						newValue = Math.Truncate(newValue * 100 / MILES_TO_YARDS) / 100;
					}
					else
					{
						newValue = Math.Round(newValue);
					}

					if (oldValue >= 999)
					{
						oldValue = Math.Truncate(oldValue * 100 / MILES_TO_YARDS) / 100;
					}
					else
					{
						oldValue = Math.Round(oldValue);
					}
					break;
			}

			// A change is reported only when the displayed numbers differ. For example, 1234 and
			// 1238 m both show as 1.23 and raise no notification.
			var result = string.IsNullOrEmpty(formatted) || Math.Abs(newValue - oldValue) > EPSILON;
			if (result)
			{
				formatted = newValue.ToString(largeUnits ? "F2" : "F0");
			}

			return result;
		}

		/// <summary>
		/// This works like FormatDistance with finer precision. Small units keep two decimals. The
		/// large unit starts at 1000 m, or 999 ft or yd, and shows one decimal of a value truncated
		/// to two. Metric 12.3456 m shows as 12.35, and 2500 m becomes 2.5 and shows as 2.5.
		/// </summary>
		protected bool FormatSmallDistance(double newValue, double oldValue, ref string formatted)
		{
			bool largeUnits = false;
			switch(RegionSystem.Units)
			{
				case UnitsType.Metric:
					largeUnits = newValue >= 1000;
					if (largeUnits)
					{
						newValue = Math.Truncate(newValue / 10) / 100;
					}
					else
					{
						newValue = Math.Round(newValue, 2);
					}

					if (oldValue >= 1000)
					{
						oldValue = Math.Truncate(oldValue / 10) / 100;
					}
					else
					{
						oldValue = Math.Round(oldValue, 2);
					}
					break;
				case UnitsType.Imperial1:
					newValue = newValue * METERS_TO_FEET;
					oldValue = oldValue * METERS_TO_FEET;

					largeUnits = newValue >= 999;
					if (largeUnits)
					{
						newValue = Math.Truncate(newValue * 100 / MILES_TO_FEET) / 100;
					}
					else
					{
						newValue = Math.Round(newValue, 2);
					}

					if (oldValue >= 999)
					{
						oldValue = Math.Truncate(oldValue * 100 / MILES_TO_FEET) / 100;
					}
					else
					{
						oldValue = Math.Round(oldValue, 2);
					}
					break;
				case UnitsType.Imperial2:
					oldValue = oldValue * METERS_TO_YARDS;
					newValue = newValue * METERS_TO_YARDS;

					largeUnits = newValue >= 999;
					if (largeUnits)
					{
						newValue = Math.Truncate(newValue * 100 / MILES_TO_YARDS) / 100;
					}
					else
					{
						newValue = Math.Round(newValue, 2);
					}

					if (oldValue >= 999)
					{
						oldValue = Math.Truncate(oldValue * 100 / MILES_TO_YARDS) / 100;
					}
					else
					{
						oldValue = Math.Round(oldValue, 2);
					}
					break;
			}

			var result = string.IsNullOrEmpty(formatted) || Math.Abs(newValue - oldValue) > EPSILON;
			if(result)
			{
				formatted = newValue.ToString(largeUnits ? "F1" : "F2");
			}

			return result;
		}

		/// <summary>
		/// Maps the sign of growth to a marker string: one for positive, another for negative, and
		/// null for zero so that nothing is shown.
		/// </summary>
		protected string GrowthIcon(int growth)
		{
			if(growth > 0)
			{
				return "̄";
			}
			else if(growth < 0)
			{
				return "̱";
			}
			else
			{
				return null;
			}
		}
		
		/// <summary>
		/// Call this after RegionSystem's units change. It rebuilds all strings and then announces
		/// the unit-dependent ones. Coordinates and heading are not announced because their text
		/// does not depend on units.
		/// </summary>
		public void ChangeUnits()
		{
			RefreshFormattedValues();

			NotifyPropertyChanged("Units");
			NotifyPropertyChanged("AccuracyFormatted");
			NotifyPropertyChanged("AccuracyFullyFormatted");
			NotifyPropertyChanged("AltitudeFormatted");
			NotifyPropertyChanged("AltitudeFullyFormatted");
			NotifyPropertyChanged("SpeedFormatted");
			NotifyPropertyChanged("SpeedFullyFormatted");
			NotifyPropertyChanged("AverageSpeedFormatted");
			NotifyPropertyChanged("AverageSpeedFullyFormatted");
			NotifyPropertyChanged("TotalDistanceFormatted");
			NotifyPropertyChanged("TotalDistanceFullyFormatted");
			NotifyPropertyChanged("DistanceDeltaFormatted");
			NotifyPropertyChanged("DistanceDeltaFullyFormatted");
		}


		/// <summary>
		/// Each value is passed with its own negation as the old value. Any nonzero value then
		/// compares as changed, so its string is rebuilt in the current units and blanking state,
		/// while a zero value keeps an existing string. Return values are discarded, so callers
		/// raise the notifications themselves.
		/// </summary>
		public void RefreshFormattedValues()
		{
			// The heading correction is reset on the field without a notification whenever there
			// is no usable fix; the NoGPSSignal setter announces it once the signal returns.
			if(GeolocatorEvents <= 0 || LocationProviderDisabled || NoGPSSignal)
				_HeadingCorrection = 0;

			FormatGeoCoordinate(_Longitude, -_Longitude, ref _LongitudeFormatted);
			FormatGeoCoordinate(_Latitude, -_Latitude, ref _LatitudeFormatted);
			FormatAccuracy(_Accuracy, -_Accuracy, ref _AccuracyFormatted);
			FormatAltitude(_Altitude, -_Altitude, ref _AltitudeFormatted);
			FormatSpeed(_Speed, -_Speed, false, ref _SpeedFormatted);
			FormatSpeed(_AverageSpeed, -_AverageSpeed, true, ref _AverageSpeedFormatted);
			FormatAngle(_Heading, -_Heading, ref _HeadingFormatted);
			FormatDistance(_TotalDistance, -TotalDistance, ref _TotalDistanceFormatted);
			FormatSmallDistance(_DistanceDelta, -_DistanceDelta, ref _DistanceDeltaFormatted);
		}

		/// <summary>
		/// Ignores data context changes; subclasses can override it to react to them.
		/// </summary>
		public override void OnDataContextChange(int changedValues, IModelDataContext value)
		{
		}
	}
}
