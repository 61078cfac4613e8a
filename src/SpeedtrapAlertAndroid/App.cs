using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.OS;
using Android.Runtime;
using BraveRia.SpeedtrapAlert;
using BraveRia.SpeedtrapAlert.Alerts;
using BraveRia.SpeedtrapAlert.Detection;
using BraveRia.SpeedtrapAlert.POI;
using BraveRia.SpeedtrapAlert.RadarSources.Manager;
using BraveRia.SpeedtrapAlert.RoadNetwork;
using BraveRia.SpeedtrapAlert.RoadNetwork.Manager;
using BraveRia.SpeedtrapAlert.Speedtraps;
using SpeedtrapAlertAndroid.Activities;
using SpeedtrapAlertAndroid.Audio;
using SpeedtrapAlertAndroid.Billing;
using SpeedtrapAlertAndroid.Communication;
using SpeedtrapAlertAndroid.Graphics;
using SpeedtrapAlertAndroid.LocationTrackingSystem;
using SpeedtrapAlertAndroid.Services;
using SpeedtrapAlertAndroid.Settings;
using SpeedtrapAlertAndroid.Warning;
using SpeedtrapAlertAndroid.Widgets;

namespace SpeedtrapAlertAndroid
{
	/// <summary>
	/// The application: creates, loads and joins the systems the screens and the location service
	/// use, and starts the location service.
	/// </summary>
	[Application]
	public class App : Application
	{
		public static App Current { get; protected set; }
		public static bool ServiceIsRunning { get; protected set; }

		public event EventHandler LocationServiceStarted;
		public event EventHandler LocationServiceStopped;

		public AppSettings Settings { get; protected set; }
		public RegionSystemBase RegionSystem { get; protected set; }
		public AlertsManager AlertsManager { get; protected set; }
		public DetectionSystem DetectionSystem { get; protected set; }
		public CommunicationSystem CommunicationSystem { get; protected set; }
		public RadarSourcesManager RadarSourcesManager { get; protected set; }
		public RoadNetworkManager<RoadNetworkFileBase> RoadNetworkManager { get; protected set; }
		public TrackingSystem TrackingSystem { get; protected set; }
		public BSystem BSystem { get; protected set; }
		public AudioSystem AudioSystem { get; protected set; }
		public WarningSystem WarningSystem { get; protected set; }
		public GraphicSystem GraphicSystem { get; protected set; }

		protected LocationServiceConnection _ServiceConnection;
		protected SpeedtrapAlertLocationService _Service;

		public App(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();

			Current = this;
			ServiceIsRunning = false;

			Settings = new AppSettings(this);

			// The region and language of the device; the unit labels in the order of
			// RegionSystemBase.Labels, and the seconds label after them for Alert.
			var locale = Java.Util.Locale.Default;
			string[] labels = new int[] {
				Resource.String.units_distance_metric, Resource.String.units_distance_large_metric, Resource.String.units_speed_metric,
				Resource.String.units_distance_imperial1, Resource.String.units_distance_large_imperial1, Resource.String.units_speed_imperial,
				Resource.String.units_distance_imperial2, Resource.String.units_distance_large_imperial2, Resource.String.units_speed_imperial,
				Resource.String.units_time_s }.Select(Resources.GetString).ToArray();
			RegionSystem = new RegionSystemBase()
			{
				Region = Settings.GetStringValue(AppSettings.KEY_REGION, RegionSystemBase.SafeRegionCode(locale.Country)),
				Language = Settings.GetStringValue(AppSettings.KEY_LANGUAGE, RegionSystemBase.SafeLanguageCode(locale.Language)),
				Labels = string.Join(",", labels)
			};
			RegionSystem.Units = Settings.GetUnits(RegionSystem.Region);

			POIType.POITypeNames = POITypeNames.International;
			POIType.HiddenOnMapLabel = Resources.GetString(Resource.String.poitype_hidden_on_map);
			Alert.HiddenOnMapLabel = Resources.GetString(Resource.String.alert_hidden_on_map);
			Alert.DescriptionItems = labels;
			Speedtrap.UseSchedules = Settings.UseRadarsSchedules;

			// The POI types and alert profiles saved before, or on the first start those of the
			// region, saved at once.
			AlertsManager = new AlertsManager() { RegionSystem = RegionSystem };
			AlertsManager.LoadPOITypes();
			AlertsManager.LoadAlertsList();

			DetectionSystem = new DetectionSystem() { AlertsManager = AlertsManager };

			GraphicSystem = new GraphicSystem(this, AlertsManager);

			CommunicationSystem = new CommunicationSystem();

			RadarSourcesManager = new RadarSourcesManager(Settings.ServerUrl);
			RadarSourcesManager.RealtimeSource.QueryParams.Region = RegionSystem.Region;
			RadarSourcesManager.RadarsDataReady += DetectionSystem.OnRadarsDataReady;
			DetectionSystem.RequestSpeedtrapsStats += OnRequestSpeedtrapsStats;
			CommunicationSystem.CommunicationIdle += RadarSourcesManager.OnCommunicationIdle;

			RoadNetworkManager = new RoadNetworkManager<RoadNetworkFileBase>();
			RoadNetworkManager.DataReady += DetectionSystem.OnRoadNetworkDataReady;
			DetectionSystem.BadRoadNetworkDetected += RoadNetworkManager.OnBadRoadNetworkDetected;
			RoadNetworkFileBase.InvalidFormatMessage = Resources.GetString(Resource.String.msg_rn_invalid_format);
			CommunicationSystem.CommunicationIdle += RoadNetworkManager.OnCommunicationIdle;

			// Realtime reports are loaded along the way (LoadDynamicDataStatus 1) when the settings
			// ask for them.
			TrackingSystem = new TrackingSystem() { CommSystem = CommunicationSystem };
			if (Settings.UseRealtimeAlerts)
			{
				TrackingSystem.RealtimeSource = RadarSourcesManager.RealtimeSource;
				TrackingSystem.LoadDynamicDataStatus = 1;
			}
			RadarSourcesManager.RealtimeSource.CommunicationCompleted += TrackingSystem.OnRealtimeSourceCommunicationCompleted;

			// The profiles' sounds are loaded at once; the warnings speak on the media channel.
			AudioSystem = new AudioSystem(this)
			{
				PreferredLanguage = Settings.GetStringValue(AppSettings.KEY_LANGUAGE, null),
				SoundEffectsInTTS = new HashSet<string>(),
				SoundEffectsInPool = new HashSet<string>((AlertsManager.Alerts ?? new List<Alert>()).SelectMany(a => new[] { a.FirstWarningSound, a.ContWarningSound }).Where(s => !string.IsNullOrEmpty(s) && s != Alert.SOUND_NONE))
			};
			AudioSystem.Initialize(2, 2, false, false);
			WarningSystem = new WarningSystem(this, TrackingSystem, DetectionSystem, AudioSystem, RegionSystem);
			WarningSystem.SetMegacityMode(Settings.UseMegacityMode);
			WarningSystem.Tolerance.AppliesTo = Settings.ToleranceUsage;

			// The active camera databases are read from their binary files; those due for an
			// update are downloaded instead.
			DateTime today = DateTime.Now;
			RadarSourcesManager.LoadSourcesList();
			foreach (var file in RadarSourcesManager.Sources.OfType<SpeedtrapAlertAndroid.FileRadarSource.FileSourceBase>())
				file.Context = this;
			var active = RadarSourcesManager.Sources.Where(s => s.Active).ToArray();
			RadarSourcesManager.LoadFromBinaryFiles(active.Where(s => !s.NeedsUpdate(today)).ToArray());
			foreach (var source in active.Where(s => s.NeedsUpdate(today)))
				CommunicationSystem.AddClient(source);

			RoadNetworkManager.LoadRoadNetworksList();
			RoadNetworkManager.LoadFromBinaryFiles(RoadNetworkManager.Files.Where(f => f.Active));

			// The store is asked at each start whether the Pro product is bought; BSystem keeps the
			// answer for its verification listeners.
			BSystem = new BSystem() { Context = this };
			BSystem.VerifyOnStart();
		}

		/// <summary>
		/// A preference's stored value as its summary shows it: the label of a list preference's
		/// value, the text of another.
		/// </summary>
		public string FormatDialogValue(string key)
		{
			string value = Settings.GetStringValue(key, null);
			return Settings.DialogValues.ContainsKey(key) ? Settings.FormatDialogValue(key, value) : value;
		}

		/// <summary>
		/// Hands a stored preference on to the system that uses it. The server address is read at
		/// the next start.
		/// </summary>
		public void ApplyNewSettings(string key, Android.Support.V7.Preferences.Preference pref)
		{
			switch (key)
			{
				case AppSettings.KEY_REGION:
					RegionSystem.Region = RadarSourcesManager.RealtimeSource.QueryParams.Region = Settings.GetStringValue(key, RegionSystem.Region);
					// With no units chosen, they follow the region.
					goto case AppSettings.KEY_UNITS;
				case AppSettings.KEY_UNITS:
					RegionSystem.Units = Settings.GetUnits(RegionSystem.Region);
					AlertsManager.Alerts.ForEach(a => a.Units = RegionSystem.Units);
					AlertsManager.SaveAlertsList();
					break;
				case AppSettings.KEY_LANGUAGE:
					RegionSystem.Language = AudioSystem.PreferredLanguage = Settings.GetStringValue(key, RegionSystem.Language);
					// The voice speaks it at once when the engine is ready; else it picks it when it is.
					var voice = AudioSystem.GetVoices(null, RegionSystem.Language).FirstOrDefault();
					if (voice != null)
						AudioSystem.Synthesizer.SetVoice(voice);
					break;
				case AppSettings.KEY_TOLERANCE:
					WarningSystem.Tolerance.AppliesTo = Settings.ToleranceUsage;
					break;
				case AppSettings.KEY_USE_MEGACITY_MODE:
					WarningSystem.SetMegacityMode(Settings.UseMegacityMode);
					break;
				case AppSettings.KEY_USE_RADARS_SCHEDULES:
					Speedtrap.UseSchedules = Settings.UseRadarsSchedules;
					DetectionSystem.ForceSpeedtrapsUpdate();
					break;
				case AppSettings.KEY_USE_REALTIME_ALERTS:
					bool realtime = Settings.UseRealtimeAlerts;
					TrackingSystem.RealtimeSource = realtime ? RadarSourcesManager.RealtimeSource : null;
					TrackingSystem.LoadDynamicDataStatus = realtime ? 1 : 0;
					if (!realtime)
					{
						DetectionSystem.RemoveSpeedtraps(new[] { RadarSourcesManager.RealtimeSource });
						DetectionSystem.RealtimeSpeedtrapsIds.Clear();
					}
					break;
				case AppSettings.KEY_SERVER_URL:
					pref.Summary = FormatDialogValue(key);
					break;
			}
		}

		/// <summary>
		/// Realtime cameras coming into detection get their likes, dislikes and reliability from the
		/// server.
		/// </summary>
		protected void OnRequestSpeedtrapsStats(object sender, RequestSpeedtrapsStatsEventArgs e)
		{
			CommunicationSystem.AddClient(new SpeedtrapsStatsClient(RadarSourcesManager.ServerUrl, e.Speedtraps, DetectionSystem));
		}

		/// <summary>
		/// Starts the location service in the foreground and binds to it; once bound, its events go
		/// to the tracking system.
		/// </summary>
		public void StartLocationService(LaunchMethod launchMethod)
		{
			var intent = new Intent(this, typeof(SpeedtrapAlertLocationService));
			intent.SetAction(SpeedtrapAlertLocationService.ACTION_STARTFOREGROUND);
			StartService(intent);

			if (_ServiceConnection == null)
			{
				_ServiceConnection = new LocationServiceConnection();
				_ServiceConnection.ServiceConnected += OnServiceConnected;
				BindService(new Intent(this, typeof(SpeedtrapAlertLocationService)), _ServiceConnection, Bind.AutoCreate);
			}
		}

		/// <summary>
		/// Stops the location service the way its notification's stop action does.
		/// </summary>
		public void StopLocationService()
		{
			var intent = new Intent(this, typeof(SpeedtrapAlertLocationService));
			intent.SetAction(SpeedtrapAlertLocationService.ACTION_STOPFOREGROUND);
			StartService(intent);
		}

		protected void OnServiceConnected(object sender, ServiceConnectedEventArgs e)
		{
			var service = (e.Binder as LocationServiceBinder).Service;

			_Service = service;
			service.MainActivityType = typeof(MainActivity);
			service.LocManager = TrackingSystem.LocManager;
			service.LocationChanged += TrackingSystem.OnLocationChanged;
			service.GpsStatusChanged += TrackingSystem.OnGpsStatusChanged;
			service.ProviderDisabled += TrackingSystem.OnProviderDisabled;
			service.ServiceStopped += OnServiceStopped;

			TrackingSystem.ResetState();
			service.StartLocationUpdates();
			service.StartTimerUpdates(TrackingSystem.OnNextTimerInterval);

			ServiceIsRunning = true;
			UpdateWidget();

			LocationServiceStarted?.Invoke(this, EventArgs.Empty);
		}

		protected void OnServiceStopped(object sender, EventArgs e)
		{
			var service = _Service;

			if (service != null)
			{
				service.StopTimerUpdates(TrackingSystem.OnNextTimerInterval);
				service.LocationChanged -= TrackingSystem.OnLocationChanged;
				service.GpsStatusChanged -= TrackingSystem.OnGpsStatusChanged;
				service.ProviderDisabled -= TrackingSystem.OnProviderDisabled;
				service.ServiceStopped -= OnServiceStopped;
				_Service = null;
			}

			if (_ServiceConnection != null)
			{
				_ServiceConnection.ServiceConnected -= OnServiceConnected;
				UnbindService(_ServiceConnection);
				_ServiceConnection = null;
			}

			ServiceIsRunning = false;
			UpdateWidget();
			WarningSystem.Shutdown();

			LocationServiceStopped?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The home-screen widget shows whether the service runs: its icon dimmed while stopped.
		/// </summary>
		protected void UpdateWidget()
		{
			var widget = new ComponentName(this, Java.Lang.Class.FromType(typeof(AppWidget)).Name);
			AppWidgetManager.GetInstance(this).UpdateAppWidget(widget, AppWidget.BuildRemoteViews(this, new int[0], ServiceIsRunning ? 255 : 128));
		}
	}

	/// <summary>
	/// Hands the location service's binder on once the service is bound.
	/// </summary>
	public class LocationServiceConnection : Java.Lang.Object, IServiceConnection
	{
		public event EventHandler<ServiceConnectedEventArgs> ServiceConnected;

		public void OnServiceConnected(ComponentName name, IBinder service)
		{
			ServiceConnected?.Invoke(this, new ServiceConnectedEventArgs() { Binder = service });
		}

		public void OnServiceDisconnected(ComponentName name)
		{
		}
	}
}
