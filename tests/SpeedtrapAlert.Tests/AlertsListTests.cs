using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using Android.Content;
using Android.StandIn;
using Android.Support.V7.Widget;
using Android.Widget;
using BraveRia.SpeedtrapAlert.Alerts;
using SpeedtrapAlertAndroid;
using SpeedtrapAlertAndroid.Activities;
using Xunit;

namespace SpeedtrapAlert.Tests
{
	[Collection("Device")]
	public class AlertsListTests
	{
		/// <summary>The list screen, opened from the main menu, on the region's default profiles.</summary>
		static void OpenList()
		{
			using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
				foreach (var file in new[] { AlertsManager.ALERTSLIST_FILENAME, AlertsManager.POITYPES_FILENAME })
					if (isf.FileExists(file))
						isf.DeleteFile(file);
			Device.LocaleName = "en-US";
			Device.Launch(typeof(App).Assembly);
			Assert.True(Device.SelectMenuItem("action_alerts"));
			Device.Pump(200);
			Assert.IsType<AlertsListActivity>(Device.TopActivity);
		}

		static void Close()
		{
			Device.Stop();
			Device.LocaleName = null;
		}

		/// <summary>The profiles as the next start reads them.</summary>
		static List<Alert> Saved()
		{
			var saved = new AlertsManager() { RegionSystem = App.Current.RegionSystem };
			saved.LoadPOITypes();
			saved.LoadAlertsList();
			return saved.Alerts ?? new List<Alert>();
		}

		static void Do(Action action) { action(); Device.Pump(200); }
		/// <summary>Runs the device until the background work of the screens has done that.</summary>
		static bool Until(Func<bool> done)
		{
			for (int i = 0; i < 100; i++, Device.Pump(50))
				if (done())
					return true;
			return false;
		}
		static void Type(string id, string text) => ((TextView)Device.FindView(id)).Text = text;

		[Fact]
		public void AMovedProfile_TakesThePriorityOfItsNewPlace_AndTheOrderIsSaved()
		{
			OpenList();
			try
			{
				var alerts = App.Current.AlertsManager.Alerts;
				var redlight = alerts[5];
				var roadDanger = alerts[7];
				var fixedCamera = alerts[0];
				// The list takes a drag once the last order is saved.
				void Drag(int from, int to) => Assert.True(Until(() => Device.Drag((RecyclerView)Device.FindView("aledroid_alertslist_list"), from, to)));
				string Row(int row) => ((TextView)Device.FindView("alert_name", row)).Text;

				// To the top above a High profile: Maximum. Between two High ones: High. To the
				// bottom under a Low one: Low.
				Drag(5, 0);
				Assert.Equal(redlight.Name, Row(0));
				Assert.Equal(AlertPriority.Maximum, redlight.Priority);
				Drag(7, 3);
				Assert.Equal(roadDanger.Name, Row(3));
				Assert.Equal(AlertPriority.High, roadDanger.Priority);
				Drag(1, 10);
				Assert.Equal(fixedCamera.Name, Row(10));
				Assert.Equal(AlertPriority.Low, fixedCamera.Priority);

				Assert.True(Until(() => alerts.Select(a => (a.Id, a.Priority)).SequenceEqual(Saved().Select(a => (a.Id, a.Priority)))));
			}
			finally
			{
				Close();
			}
		}

		[Fact]
		public void ProfilesChangedAddedAndDeletedInTheEditor_AreInTheManagerAndSaved()
		{
			OpenList();
			try
			{
				var alerts = App.Current.AlertsManager.Alerts;

				// Renamed and switched off: the list warns that its cameras go unwarned.
				Do(() => Device.FindView("aledroid_alertslist_list", 0).PerformClick());
				Type("alert_name", "Fixed cameras");
				Device.FindView("alert_is_active").PerformClick();
				Do(() => Device.SelectMenuItem("action_alert_save"));
				Do(() => Device.TopDialog.Press(DialogButtonType.Positive));
				Assert.Equal("Fixed cameras", alerts[0].Name);
				Assert.False(alerts[0].Active);

				// Saved and applied: the new beeper distance goes to the profiles that have a beeper.
				Do(() => Device.FindView("aledroid_alertslist_list", 1).PerformClick());
				Type("alert_beeper_distance", "1000");
				Do(() => Device.SelectMenuItem("action_alert_save_apply"));
				Do(() => Device.TopDialog.Press(DialogButtonType.Positive));
				Assert.All(alerts.Where(a => a.Codes[0] != 4 && a.Codes[0] != 5), a => Assert.Equal(1000 / Alert.METERS_TO_FEET, a.BeeperDistance, 6));
				Assert.Equal(0, alerts.Single(a => a.Codes[0] == 4).BeeperDistance);

				Do(() => Device.SelectMenuItem("aletslist_add"));
				Type("alert_name", "Mine");
				Type("alert_poitypes", "1, 2");
				Do(() => Device.SelectMenuItem("action_alert_save"));
				var mine = Assert.Single(alerts, a => a.Name == "Mine");
				Assert.Equal(new[] { 1, 2 }, mine.Codes);

				Do(() => Device.FindView("aledroid_alertslist_list", alerts.IndexOf(mine)).PerformClick());
				Do(() => Device.SelectMenuItem("action_alert_delete"));
				Do(() => Device.TopDialog.Press(DialogButtonType.Positive));
				Assert.DoesNotContain(mine, alerts);

				Assert.True(Until(() => !Saved().Any(a => a.Name == "Mine")));
				var saved = Saved();
				Assert.Equal(alerts.Select(a => (a.Id, a.Name, a.Active)), saved.Select(a => (a.Id, a.Name, a.Active)));
				Assert.Equal(alerts.Select(a => a.BeeperDistance), saved.Select(a => a.BeeperDistance), (x, y) => Math.Abs(x - y) < 0.01);
			}
			finally
			{
				Close();
			}
		}
	}
}
