/*
 * Event data with a timestamp, the total satellite count, and the number of satellites used in the
 * position fix.
 */
using System;

using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Util;

namespace SpeedtrapAlertAndroid.Services
{
    public class ServiceGpsStatusChangedEventArgs : EventArgs
    {
        public DateTimeOffset Timestamp { get; set; }
        public int TotalSatellites { get; set; }
        public int UsedInFixSatellites { get; set; }
    }
}
