namespace SpeedtrapAlertAndroid
{
	using SpeedtrapAlertAndroid.Services;

	public static class Constants
	{
		/// <summary>
		/// The action that stops the location service (the widget sends it).
		/// </summary>
		public const string ALERTSERVICE_SERVICE_STOP_FOREGROUND = SpeedtrapAlertLocationService.ACTION_STOPFOREGROUND;
	}
}
