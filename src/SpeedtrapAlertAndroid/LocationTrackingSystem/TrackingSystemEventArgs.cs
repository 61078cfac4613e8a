using BraveRia.SpeedtrapAlert;

namespace SpeedtrapAlertAndroid.LocationTrackingSystem
{
    /// <summary>
    /// Payload for a tracking-system state change; TrackingSystem refers to the sender.
    /// </summary>
    public class TrackingSystemStateChangedEventArgs
    {
        public SpeedtrapAlertAndroid.LocationTrackingSystem.TrackingSystemEventType EventType;
        public BraveRia.SpeedtrapAlert.AleLocation NewLocation;
        public SpeedtrapAlertAndroid.LocationTrackingSystem.TrackingSystem TrackingSystem;
    }

    /// <summary>
    /// Payload for a map refresh, carrying the new location and average heading.
    /// </summary>
    public class TrackingSystemMapUpdateEventArgs
    {
        public BraveRia.SpeedtrapAlert.AleLocation NewLocation;
        public double AverageHeading;
        public SpeedtrapAlertAndroid.LocationTrackingSystem.TrackingSystem TrackingSystem;
    }
}
