namespace SpeedtrapAlertAndroid.Graphics
{
	using Android.Content;
	using Android.Util;
	using BraveRia.SpeedtrapAlert.POI;
	using BraveRia.SpeedtrapAlert.RadarSources;
	using BraveRia.SpeedtrapAlert.Alerts;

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
}
