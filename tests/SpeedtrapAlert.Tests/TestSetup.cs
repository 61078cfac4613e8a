using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Preferences;
using SpeedtrapAlert.Server;
using SpeedtrapAlertAndroid.Settings;

// The app and the device are one per process, as on a phone: tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SpeedtrapAlert.Tests
{
	internal static class TestSetup
	{
		// App data (IsolatedStorage, shared preferences) goes under $XDG_DATA_HOME: a fresh temp folder per test run.
		[ModuleInitializer]
		internal static void Init()
		{
			string dir = Path.Combine(Path.GetTempPath(), "SpeedtrapAlert.Tests." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
		}

		// The server in stubs/ on a free port of this machine, serving the folder and holding the seed's
		// reports, with the app's server preference pointed at it.
		internal static void StartServer(string dataDir, string seedFile = null)
		{
			var tcp = new TcpListener(IPAddress.Loopback, 0);
			tcp.Start();
			int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
			tcp.Stop();
			LocalServer.Start(port, dataDir, seedFile);
			PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit().PutString(AppSettings.KEY_SERVER_URL, LocalServer.BaseUrl).Commit();
		}

		internal static void StopServer()
		{
			LocalServer.Stop();
			PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit().Remove(AppSettings.KEY_SERVER_URL).Commit();
		}
	}
}
