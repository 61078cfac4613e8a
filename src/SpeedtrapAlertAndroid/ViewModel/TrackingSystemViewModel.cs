/*
 * Copies the state of a TrackingSystem data context into the bindable properties of the base view
 * model. The changedValues code picks which group of properties to refresh. Location-based values
 * come from the last acquired location and are reset to zeros while no location exists.
 */
using System;
using BraveRia.Mvvm;
using BraveRia.SpeedtrapAlert;
using BraveRia.SpeedtrapAlert.ViewModel;
using SpeedtrapAlertAndroid.LocationTrackingSystem;

namespace SpeedtrapAlertAndroid.ViewModel
{
    public class TrackingSystemViewModel : TrackingSystemViewModelBase
    {
        public override void OnDataContextChange(int changedValues, IModelDataContext value)
        {
            // The data context must be a TrackingSystem. Otherwise the as cast gives null and the
            // first ts access throws NullReferenceException.
            TrackingSystem ts = DataContext as TrackingSystem;

            // Codes are compared by equality. 0 refreshes every group, while 1, 2 and 4 each
            // refresh only their own group. A value of 3 matches none of the groups.
            if (changedValues == 0)
                StartTime = ts.StartTime;

            if (changedValues == 0 || changedValues == 2)
                DynamicDataFail = ts.DynamicDataFail;

            if (changedValues == 0 || changedValues == 1)
            {
                AleLocation loc = ts.LastAcquiredLocation;
                int averageIsGrowing;
                double averageSpeed;
                // Only the first average-speed section is shown. When the GPS signal is lost, its
                // growth trend is forced to 0 while its speed is still shown.
                if (loc != null && ts.AverageSpeedSections.Count > 0)
                {
                    averageSpeed = ts.AverageSpeedSections[0].AverageSpeed;
                    averageIsGrowing = ts.NoGPSSignal ? 0 : ts.AverageSpeedSections[0].IsGrowing;
                }
                else
                {
                    averageSpeed = 0;
                    averageIsGrowing = 0;
                }
                if (loc != null)
                {
                    GeolocatorEvents = ts.GeolocatorEventsCount;
                    NoGPSSignal = ts.NoGPSSignal;
                    LocationProviderDisabled = ts.LocationProviderDisabled;
                    LocationProvider = loc.LocationProvider;
                    Accuracy = loc.Accuracy;
                    Longitude = loc.Longitude;
                    Latitude = loc.Latitude;
                    Altitude = loc.Altitude;
                    // The heading is stored in radians and displayed in degrees. For example, π/2
                    // becomes 90.
                    Heading = ts.Heading * 180 / Math.PI;
                    HeadingCorrection = ts.HeadingCorrection;
                    Speed = ts.Speed;
                    AverageSpeed = averageSpeed;
                    AverageIsGrowing = averageIsGrowing;
                    TotalDistance = ts.TotalDistanceFromStart;
                    DistanceDelta = loc.Distance;
                }
                else
                {
                    // With no location, the position fields are zeroed and NoGPSSignal is forced
                    // to true. Average speed and total distance are still taken from the tracking
                    // system.
                    GeolocatorEvents = 0;
                    NoGPSSignal = true;
                    LocationProviderDisabled = LocationProviderDisabled;
                    LocationProvider = LocationProviderType.Unknown;
                    Accuracy = 0;
                    Longitude = 0;
                    Latitude = 0;
                    Altitude = 0;
                    Heading = 0;
                    HeadingCorrection = 0;
                    Speed = 0;
                    AverageSpeed = averageSpeed;
                    AverageIsGrowing = averageIsGrowing;
                    TotalDistance = ts.TotalDistanceFromStart;
                    DistanceDelta = 0;
                }
            }

            if (changedValues == 0 || changedValues == 4)
            {
                DayTime = ts.DayTime;
                IncreasedDayTime = ts.IncreasedDayTime;
            }
        }
    }
}
