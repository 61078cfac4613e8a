using System;
using System.IO;
using System.Runtime.CompilerServices;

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
	}
}
