/*
 * A started and bindable Android service that listens for location and satellite status and runs a
 * one-minute timer, republishing each callback as a .NET event for bound clients. The start action
 * posts an ongoing notification that has an open-app tap target and a stop button. The stop
 * action, or removing the app's task, raises ServiceStopped, then leaves the foreground and stops
 * the service. LocManager has to be assigned before StartLocationUpdates, which requests updates
 * from the best enabled provider and attaches the satellite listener suited to the API level.
 * OnDestroy removes those listeners and disposes the timer.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Locations;
using Android.Support.V4.App;
using Android.Graphics;

using SpeedtrapAlertAndroid.Activities;

namespace SpeedtrapAlertAndroid.Services
{
    [Service]
    public class SpeedtrapAlertLocationService : Service, ILocationListener, GpsStatus.IListener
    {
        /// <summary>
        /// Action that makes OnStartCommand post the notification and enter the foreground.
        /// </summary>
        public const string ACTION_STARTFOREGROUND = "com.braveria.speedtraps.alertservice.action.startforeground";
        /// <summary>
        /// Action sent by the notification's stop button; it ends the foreground state and stops
        /// the service.
        /// </summary>
        public const string ACTION_STOPFOREGROUND = "com.braveria.speedtraps.alertservice.action.stopforeground";
        public const string ACTION_MAIN = "com.braveria.speedtraps.alertservice.action.main";

        /// <summary>
        /// Id under which the foreground notification is posted.
        /// </summary>
        public const int ID_NOTIFICATION_ALERTSERVICE = 101;
        /// <summary>
        /// Channel id and visible name, used only on API 26 and up.
        /// </summary>
        public const string ID_NOTIFICATION_CHANNEL = "SPEEDTRAP_ALERT_SERVICE";
        public const string NAME_NOTIFICATION_CHANNEL = "Speedtrap Alert service";

        protected IBinder _Binder;
        /// <summary>
        /// Set only on API 24 and up while the GNSS callback is registered; null otherwise.
        /// </summary>
        protected GnssStatusListener _SatellitesStatusListener;
        /// <summary>
        /// Created by the first StartTimerUpdates and reused after that; disposed in OnDestroy.
        /// </summary>
        protected System.Threading.Timer _Timer;
        /// <summary>
        /// Value passed with the next tick. Both start and stop reset it to 1, so the first tick
        /// after a start carries 1.
        /// </summary>
        protected int _TimerCounter = 0;

        public event EventHandler ServiceStopped;
        public event EventHandler<LocationChangedEventArgs> LocationChanged;
        public event EventHandler<ProviderDisabledEventArgs> ProviderDisabled;
        public event EventHandler<ProviderEnabledEventArgs> ProviderEnabled;
        public event EventHandler<StatusChangedEventArgs> ProviderStatusChanged;
        public event EventHandler<ServiceGpsStatusChangedEventArgs> GpsStatusChanged;
        public event EventHandler<int> NextTimerInterval;

        public LocationManager LocManager { get; set; }
        public Type MainActivityType { get; set; }
        /// <summary>
        /// When false, satellite callbacks still raise GpsStatusChanged, but with both counts zero.
        /// </summary>
        public bool SatellitesConfig { get; set; } = true;

        public SpeedtrapAlertLocationService()
        {
        }

        /// <summary>
        /// Returns false only when LocManager is not set yet. API 24 and up use the GNSS status
        /// callback, registered once; older versions use the legacy GPS status listener.
        /// </summary>
        bool SetSatellitesStatusHandler()
        {
            bool success = true;

            if (LocManager != null)
            {
                if ((int)Build.VERSION.SdkInt >= 24)
                {
                    // The null check keeps repeated calls from registering a second GNSS callback.
                    if (_SatellitesStatusListener == null)
                    {
                        _SatellitesStatusListener = new GnssStatusListener();
                        _SatellitesStatusListener.GnssSatellitesStatusChanged += SatellitesStatusListener_GnssSatellitesStatusChanged;
                        LocManager.RegisterGnssStatusCallback(_SatellitesStatusListener);
                    }
                }
                else
                {
                    LocManager.AddGpsStatusListener(this);
                }
            }
            else
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// The version check must match the one in SetSatellitesStatusHandler so the same kind of
        /// listener is removed. Does nothing when LocManager is null, nor on API 24 and up when no
        /// callback was registered.
        /// </summary>
        void RemoveSatellitesStatusHandler()
        {
            if (LocManager != null)
            {
                if ((int)Build.VERSION.SdkInt >= 24)
                {
                    if (_SatellitesStatusListener != null)
                    {
                        LocManager.UnregisterGnssStatusCallback(_SatellitesStatusListener);
                        // Dropping the listener lets a later SetSatellitesStatusHandler create and
                        // register a fresh one.
                        _SatellitesStatusListener.GnssSatellitesStatusChanged -= SatellitesStatusListener_GnssSatellitesStatusChanged;
                        _SatellitesStatusListener = null;
                    }
                }
                else
                {
                    LocManager.RemoveGpsStatusListener(this);
                }
            }
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Intents with no action or an unknown action change nothing. Sticky asks Android to
            // recreate the service if it is killed.
            if ((intent != null) && !String.IsNullOrEmpty(intent.Action))
            {
                if (intent.Action == ACTION_STARTFOREGROUND)
                {
                    // Tapping the notification launches MainActivity as a launcher entry in a new
                    // task.
                    Intent indexIntent = new Intent(this, typeof(MainActivity));
                    indexIntent.SetAction(Intent.ActionMain);
                    indexIntent.AddCategory(Intent.CategoryLauncher);
                    indexIntent.AddFlags(ActivityFlags.NewTask);
                    PendingIntent mainIntent = PendingIntent.GetActivity(this, 0, indexIntent, 0);

                    // Create stop intent
                    Intent stopIntent = new Intent(this, typeof(SpeedtrapAlertLocationService));
                    stopIntent.SetAction(ACTION_STOPFOREGROUND);
                    // CancelCurrent replaces any earlier stop PendingIntent with this one.
                    PendingIntent stopPendingIntent = PendingIntent.GetService(this, 0, stopIntent, PendingIntentFlags.CancelCurrent);

                    // Create notification channel if needed
                    String channelId;
                    // Notification channels exist only from API 26; older versions pass a null
                    // channel id to the builder.
                    if ((int)Build.VERSION.SdkInt >= 26)
                    {
                        channelId = ID_NOTIFICATION_CHANNEL;
                        NotificationChannel chan = new NotificationChannel(channelId, NAME_NOTIFICATION_CHANNEL, NotificationImportance.Default)
                        { LockscreenVisibility = NotificationVisibility.Public };
                        // A null sound makes the channel silent.
                        chan.SetSound(null, null);
                        NotificationManager manager = GetSystemService(Context.NotificationService) as NotificationManager;
                        manager.CreateNotificationChannel(chan);
                    }
                    else
                    {
                        channelId = null;
                    }

                    // Create notification
                    Notification notification = new NotificationCompat.Builder(this, channelId)
                        .SetContentTitle(Resources.GetString(Resource.String.alertservice_notification_title))
                        .SetContentText(Resources.GetString(Resource.String.alertservice_notification_contenttext))
                        .SetSmallIcon(Resource.Mipmap.ic_stat_car_info)
                        .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.ic_car_info))
                        .SetContentIntent(mainIntent)
                        .SetOngoing(true)
                        .AddAction(Resource.Drawable.secondarybutton_mini, Resources.GetString(Resource.String.alertservice_notification_buttontext), stopPendingIntent)
                        .Build();

                    // Show notification
                    StartForeground(ID_NOTIFICATION_ALERTSERVICE, notification);
                }
                else if (intent.Action == ACTION_STOPFOREGROUND)
                {
                    // Subscribers hear ServiceStopped before the notification is removed and the
                    // service stops.
                    RaiseServiceStoppedEvent();

                    StopForeground(true);
                    StopSelf();
                }
            }

            return StartCommandResult.Sticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            // Each bind creates a new binder that hands out this same service instance.
            _Binder = new LocationServiceBinder(this);
            return _Binder;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Updates are removed only if LocManager was set, and the timer is disposed only if
            // timer updates were ever started.
            if (LocManager != null)
            {
                LocManager.RemoveUpdates(this);
            }

            RemoveSatellitesStatusHandler();
            _Timer?.Dispose();
        }

        public override void OnTaskRemoved(Intent rootIntent)
        {
            base.OnTaskRemoved(rootIntent);

            // Removing the app's task ends the service the same way as the stop action.
            RaiseServiceStoppedEvent();

            StopForeground(true);
            StopSelf();
        }

        public void StartLocationUpdates()
        {
            Criteria locationCriteria = new Criteria()
            {
                Accuracy = Accuracy.NoRequirement,
                PowerRequirement = Power.NoRequirement
            };

            // Sets no accuracy or power requirement and accepts only enabled providers. If none is
            // enabled, no location updates are requested, but the satellite listener is still
            // attached.
            var provider = LocManager.GetBestProvider(locationCriteria, true);
            if (provider != null)
            {
                // Asks for updates at most every 1000 ms, with no minimum distance.
                LocManager.RequestLocationUpdates(provider, 1000, 0, this);
            }

            SetSatellitesStatusHandler();
        }

        private void SatellitesStatusListener_GnssSatellitesStatusChanged(object sender, GnssSatellitesStatusChangedEventArgs e)
        {
            int satellitesNum = 0;
            int satellitesUsed = 0;
            if (SatellitesConfig)
            {
                satellitesNum = e.Status.SatelliteCount;
                // Counts all satellites in the GNSS status and those used in the current fix. For
                // example, 12 satellites with 7 in the fix are reported as 12 and 7, stamped with
                // device UTC time.
                for (int i = 0; i < satellitesNum; i++)
                {
                    if (e.Status.UsedInFix(i))
                    {
                        satellitesUsed++;
                    }
                }
            }
            RaiseGpsStatusChangedEvent(satellitesNum, satellitesUsed, DateTime.UtcNow);
        }

        /// <summary>
        /// Adds the handler and restarts the timer, first tick after 60 s and then every 60 s, with
        /// the counter back at 1. Adding the same handler twice delivers each tick twice.
        /// </summary>
        public void StartTimerUpdates(EventHandler<int> handler)
        {
            _TimerCounter = 1;
            NextTimerInterval += handler;
            if (_Timer == null)
            {
                _Timer = new System.Threading.Timer(TimerCallback, null, 60000, 60000);
            }
            else
            {
                _Timer.Change(60000, 60000);
            }
        }

        /// <summary>
        /// Removes the handler and halts the timer for every handler, since a due time of -1
        /// disables it. _Timer is not null-checked, so StartTimerUpdates must have run first.
        /// </summary>
        public void StopTimerUpdates(EventHandler<int> handler)
        {
            NextTimerInterval -= handler;
            _Timer.Change(-1, 0);
            _TimerCounter = 1;
        }

        #region ILocationListener implementation

        /// <summary>
        /// Each listener callback only relays its arguments to the matching event.
        /// </summary>
        public void OnLocationChanged(Location location)
        {
            RaiseLocationChangedEvent(location);
        }

        public void OnProviderDisabled(string provider)
        {
            RaiseProviderDisabledEvent(provider);
        }

        public void OnProviderEnabled(string provider)
        {
            RaiseProviderEnabledEvent(provider);
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
            RaiseProviderStatusChangedEvent(provider, status, extras);
        }

        #endregion

        #region IGpsStatusListener implementation

        public void OnGpsStatusChanged([GeneratedEnum] GpsEvent e)
        {
            // The legacy path counts satellites by walking GpsStatus, whichever GPS event fired.
            int satellitesNum = 0;
            int satellitesUsed = 0;
            if (SatellitesConfig)
            {
                var gpsStatus = LocManager.GetGpsStatus(null);
                var it = gpsStatus.Satellites.Iterator();
                while (it.HasNext)
                {
                    var sat = it.Next() as GpsSatellite;
                    if (sat.UsedInFix())
                    {
                        satellitesUsed++;
                    }
                    satellitesNum++;
                }
            }
            RaiseGpsStatusChangedEvent(satellitesNum, satellitesUsed, DateTime.UtcNow);
        }

        #endregion

        protected void TimerCallback(Object state)
        {
            // Runs on a thread-pool thread. The post-increment hands out 1, 2, 3 and so on, one
            // value per tick.
            RaiseNextTimerIntervalEvent(_TimerCounter++);
        }

        #region Event functions

        void RaiseServiceStoppedEvent()
        {
            // Each Raise method invokes handlers one by one from a snapshot of the list, so
            // subscriptions changed during dispatch take effect next time. A handler that throws
            // stops the later ones.
            var handler = ServiceStopped;
            if (handler != null)
                foreach (EventHandler invocation in handler.GetInvocationList())
                    invocation(this, EventArgs.Empty);
        }

        void RaiseLocationChangedEvent(Location location)
        {
            var handler = LocationChanged;
            if (handler != null)
            {
                var args = new LocationChangedEventArgs(location);
                foreach (EventHandler<LocationChangedEventArgs> invocation in handler.GetInvocationList())
                    invocation(this, args);
            }
        }

        void RaiseProviderDisabledEvent(string provider)
        {
            var handler = ProviderDisabled;
            if (handler != null)
            {
                var args = new ProviderDisabledEventArgs(provider);
                foreach (EventHandler<ProviderDisabledEventArgs> invocation in handler.GetInvocationList())
                    invocation(this, args);
            }
        }

        void RaiseProviderEnabledEvent(string provider)
        {
            var handler = ProviderEnabled;
            if (handler != null)
            {
                var args = new ProviderEnabledEventArgs(provider);
                foreach (EventHandler<ProviderEnabledEventArgs> invocation in handler.GetInvocationList())
                    invocation(this, args);
            }
        }

        void RaiseProviderStatusChangedEvent(string provider, Availability status, Bundle extras)
        {
            var handler = ProviderStatusChanged;
            if (handler != null)
            {
                var args = new StatusChangedEventArgs(provider, status, extras);
                foreach (EventHandler<StatusChangedEventArgs> invocation in handler.GetInvocationList())
                    invocation(this, args);
            }
        }

        void RaiseGpsStatusChangedEvent(int totalSats, int usedInFixSats, DateTimeOffset timestamp)
        {
            var handler = GpsStatusChanged;
            if (handler != null)
            {
                var args = new ServiceGpsStatusChangedEventArgs
                {
                    TotalSatellites = totalSats,
                    UsedInFixSatellites = usedInFixSats,
                    Timestamp = timestamp
                };
                foreach (EventHandler<ServiceGpsStatusChangedEventArgs> invocation in handler.GetInvocationList())
                    invocation(this, args);
            }
        }

        void RaiseNextTimerIntervalEvent(int counter)
        {
            var handler = NextTimerInterval;
            if (handler != null)
            {
                foreach (EventHandler<int> invocation in handler.GetInvocationList())
                {
                    invocation(this, counter);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Returned from OnBind so a bound client can reach the service instance directly through
    /// Service.
    /// </summary>
    public class LocationServiceBinder : Binder
    {
        SpeedtrapAlertLocationService _Service;
        public SpeedtrapAlertLocationService Service
        {
            get { return _Service; }
        }

        public bool IsBound { get; set; }

        public LocationServiceBinder(SpeedtrapAlertLocationService service)
        {
            _Service = service;
        }
    }

    /// <summary>
    /// Carries the IBinder handed to subscribers when a service connection is made.
    /// </summary>
    public class ServiceConnectedEventArgs : EventArgs
    {
        public IBinder Binder { get; set; }
    }
}
