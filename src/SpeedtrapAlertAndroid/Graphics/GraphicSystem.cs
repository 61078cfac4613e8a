namespace SpeedtrapAlertAndroid.Graphics
{
	using Android.Content;
	using Android.Util;
	using BraveRia.SpeedtrapAlert.POI;
	using BraveRia.SpeedtrapAlert.RadarSources;
	using BraveRia.SpeedtrapAlert.Alerts;
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using Android.Graphics;

	/// <summary>
	/// All is 10, apart from the others, so it cannot be mixed up with a single change.
	/// </summary>
	public enum GraphicSystemChange { Nothing, Marker, Pictogram, Color, All = 10 }

	public enum MarkerSizeType
	{
		Normal,
		Small,
		UltraSmall
	}

	/// <summary>
	/// The bitmaps of the speedtraps: a pictogram per icon index, a marker per icon and colour, a
	/// small dot per colour, the marker modifiers and the priority levels. A marker's key holds the
	/// icon index in the high 32 bits and the ARGB colour in the low 32 bits, the key the tile
	/// provider reads its colour from. Pictograms and modifiers are blank placeholders.
	/// </summary>
	public class GraphicSystem
	{
		public event EventHandler<GraphicSystemChange> Changed;

		public AlertsManager AlertsManager { get; protected set; }
		public IDictionary<int, Bitmap> SpeedtrapPictograms { get; } = new ConcurrentDictionary<int, Bitmap>();
		public IDictionary<long, Bitmap> SpeedtrapMarkerIcons { get; } = new ConcurrentDictionary<long, Bitmap>();
		public IDictionary<uint, Bitmap> SpeedtrapSmallIcons { get; } = new ConcurrentDictionary<uint, Bitmap>();
		public IDictionary<SpeedtrapMarkerModification, Bitmap> MarkerModifiers { get; } = new ConcurrentDictionary<SpeedtrapMarkerModification, Bitmap>();
		public IDictionary<AlertPriority, Bitmap> PriorityLevels { get; } = new ConcurrentDictionary<AlertPriority, Bitmap>();
		/// <summary>
		/// The marker key of each POI type's own icon and colour, by type code.
		/// </summary>
		public Dictionary<int, long> DefaultPOITypesMarkerKeys { get; protected set; } = new Dictionary<int, long>();

		protected float _Density;

		/// <summary>
		/// Draws every bitmap of the loaded alerts and POI types, so they must be loaded first.
		/// </summary>
		public GraphicSystem(Context context, AlertsManager alertsManager)
		{
			_Density = context.Resources.DisplayMetrics.Density;
			AlertsManager = alertsManager;

			// One bar more a level, the bars of a lower level left empty.
			foreach (AlertPriority p in Enum.GetValues(typeof(AlertPriority)))
			{
				var bitmap = Bitmap.CreateBitmap(Px(6) * ((int)p + 2), Px(16), Bitmap.Config.Argb8888);
				var canvas = new Canvas(bitmap);
				var paint = new Paint() { Color = Color.Black };
				for (int i = 1; i <= (int)p + 1; i++)
					canvas.DrawRect(new RectF(Px(6) * i, Px(16) - Px(4) * i, Px(6) * i + Px(4), Px(16)), paint);
				PriorityLevels[p] = bitmap;
			}

			LoadMarkerModifiers();
			LoadSpeedtrapSmallIcons();
			LoadSpeedtrapsPictograms(alertsManager.Alerts.Select(a => a.IconIndex).Union(alertsManager.POITypes.Values.Select(pt => pt.IconIndex)));
		}

		public static long MarkerKey(int iconIndex, uint colorArgb) => ((long)iconIndex << 32) | colorArgb;

		protected int Px(float dp) => (int)(dp * _Density);

		/// <summary>
		/// One overlay for each single modification flag.
		/// </summary>
		public void LoadMarkerModifiers()
		{
			foreach (SpeedtrapMarkerModification m in Enum.GetValues(typeof(SpeedtrapMarkerModification)))
			{
				if (m != SpeedtrapMarkerModification.None && (m & (m - 1)) == 0)
					MarkerModifiers[m] = Bitmap.CreateBitmap(Px(12), Px(12), Bitmap.Config.Argb8888);
			}
		}

		/// <summary>
		/// A dot in each colour of the alerts and the POI types, for the small markers.
		/// </summary>
		public void LoadSpeedtrapSmallIcons()
		{
			foreach (uint color in AlertsManager.Alerts.Select(a => a.ColorArgb).Union(AlertsManager.POITypes.Values.Select(pt => pt.ColorArgb)))
			{
				var bitmap = Bitmap.CreateBitmap(Px(8), Px(8), Bitmap.Config.Argb8888);
				new Canvas(bitmap).DrawCircle(Px(4), Px(4), Px(4), new Paint() { AntiAlias = true, Color = new Color((int)color) });
				SpeedtrapSmallIcons[color] = bitmap;
			}
		}

		/// <summary>
		/// Adds the pictograms not loaded yet, then the markers of the alerts and POI types.
		/// </summary>
		public void LoadSpeedtrapsPictograms(IEnumerable<int> iconIds)
		{
			foreach (int id in iconIds)
				Pictogram(id);

			foreach (var alert in AlertsManager.Alerts)
				MarkerIcon(alert.IconIndex, alert.ColorArgb);

			DefaultPOITypesMarkerKeys = AlertsManager.POITypes.ToDictionary(kv => kv.Key, kv => { MarkerIcon(kv.Value.IconIndex, kv.Value.ColorArgb); return MarkerKey(kv.Value.IconIndex, kv.Value.ColorArgb); });
		}

		/// <summary>
		/// For an alert whose icon or colour has changed.
		/// </summary>
		public void AddSpeedtrapPictogram(int iconIndex)
		{
			LoadSpeedtrapsPictograms(new int[] { iconIndex });
		}

		/// <summary>
		/// The marker of that icon and colour: the pictogram on a disc of the colour, drawn once.
		/// </summary>
		public Bitmap MarkerIcon(int iconIndex, uint colorArgb)
		{
			long key = MarkerKey(iconIndex, colorArgb);

			if (!SpeedtrapMarkerIcons.TryGetValue(key, out Bitmap bitmap))
			{
				bitmap = Bitmap.CreateBitmap(Px(32), Px(32), Bitmap.Config.Argb8888);
				var canvas = new Canvas(bitmap);
				canvas.DrawCircle(Px(16), Px(16), Px(16), new Paint() { AntiAlias = true, Color = new Color((int)colorArgb) });
				canvas.DrawBitmap(Pictogram(iconIndex), Px(4), Px(4), null);
				SpeedtrapMarkerIcons[key] = bitmap;
			}
			return bitmap;
		}

		protected Bitmap Pictogram(int iconIndex)
		{
			if (!SpeedtrapPictograms.TryGetValue(iconIndex, out Bitmap pictogram))
				SpeedtrapPictograms[iconIndex] = pictogram = Bitmap.CreateBitmap(Px(24), Px(24), Bitmap.Config.Argb8888);
			return pictogram;
		}

		public void NotifyChanges(GraphicSystemChange change)
		{
			Changed?.Invoke(this, change);
		}
	}
}
