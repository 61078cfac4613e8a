/*
 * Payloads for the tracking system's StateChanged and MapUpdate events. Each carries the event
 * kind or the averaged heading, the location involved (null for no-signal and provider-disabled
 * events), and the raising instance.
 */
using BraveRia.SpeedtrapAlert;

namespace SpeedtrapAlertAndroid.LocationTrackingSystem
{
    public class TrackingSystemStateChangedEventArgs
    {
        public TrackingSystemEventType EventType;
        public AleLocation NewLocation;
        public TrackingSystem TrackingSystem;
    }

    public class TrackingSystemMapUpdateEventArgs
    {
        public AleLocation NewLocation;
        public double AverageHeading;
        public TrackingSystem TrackingSystem;
    }
}
