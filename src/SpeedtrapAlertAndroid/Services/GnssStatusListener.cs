/*
 * Receives satellite status callbacks from the Android GNSS system and passes each GnssStatus on
 * to subscribers of a .NET event.
 */
using System;

using Android.Locations;

namespace SpeedtrapAlertAndroid.Services
{
    public class GnssStatusListener : GnssStatus.Callback
    {
        public event EventHandler<GnssSatellitesStatusChangedEventArgs> GnssSatellitesStatusChanged;

        public override void OnSatelliteStatusChanged(GnssStatus status)
        {
            base.OnSatelliteStatusChanged(status);

            RaiseGnssSatellitesStatusChangedEvent(status);
        }

        private void RaiseGnssSatellitesStatusChangedEvent(GnssStatus status)
        {
            // Copies the delegate into a local, so a subscriber that detaches after the null check
            // cannot make the call below fail.
            var handler = GnssSatellitesStatusChanged;

            if (handler != null)
            {
                var args = new GnssSatellitesStatusChangedEventArgs() { Status = status };
                // Every handler receives the same args instance. An exception thrown by one
                // handler stops the handlers after it.
                foreach (EventHandler<GnssSatellitesStatusChangedEventArgs> eh in handler.GetInvocationList())
                    eh(this, args);
            }
        }
    }

    /// <summary>
    /// Provides data for the status changed event of the <see cref="GnssStatusListener"/>.
    /// </summary>
    public class GnssSatellitesStatusChangedEventArgs : EventArgs
    {
        public GnssStatus Status { get; set; }
    }
}
