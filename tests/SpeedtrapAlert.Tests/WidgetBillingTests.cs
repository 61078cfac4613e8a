using System.Linq;
using Android.StandIn;
using SpeedtrapAlert.Billing;
using SpeedtrapAlertAndroid;
using SpeedtrapAlertAndroid.Billing;
using Xunit;

namespace SpeedtrapAlert.Tests
{
	[Collection("Device")]
	public class WidgetBillingTests
	{
		const string Fine = Android.Manifest.Permission.AccessFineLocation;

		static int IconAlpha() => (int)Device.Widgets.Values.Single().Calls.Single(c => c.Method == "setImageAlpha").Value;

		static void Tap()
		{
			Device.Widgets.Values.Single().ClickIntents[Resource.Id.ImagewidgetActive].Send();
			Device.RunPending();
		}

		[Fact]
		public void TheWidgetIconStartsAndStopsTheServiceOnlyWithPermission()
		{
			Device.Start(typeof(App).Assembly);
			Device.Permissions.Remove(Fine);
			try
			{
				Device.Broadcast("AppWidget", "android.appwidget.action.APPWIDGET_UPDATE");
				Device.RunPending();
				Assert.Equal(128, IconAlpha());

				Tap();
				Assert.False(App.ServiceIsRunning);
				Assert.Contains("toasted: Open Speedtrap Alert and allow it to use your location.", Device.Log);

				Device.Permissions.Add(Fine);
				Tap();
				Assert.True(App.ServiceIsRunning);
				Assert.Equal(255, IconAlpha());
				Assert.Contains("toasted: The trial period has ended: load a speed camera database to be warned of cameras.", Device.Log);

				Tap();
				Assert.False(App.ServiceIsRunning);
				Assert.Equal(128, IconAlpha());
			}
			finally
			{
				Device.Permissions.Add(Fine);
				Device.Stop();
				Device.Widgets.Clear();
			}
		}

		[Fact]
		public void ThePurchaseCheckAtStartFindsTheProductNotBought()
		{
			StoreBillingService.Install();
			try
			{
				Device.Start(typeof(App).Assembly);
				BSystem.VerificationStatus? status = null;
				App.Current.BSystem.SetVerificationListener((s, result) => status = result);
				for (int i = 0; i < 50 && status == null; i++)
					Device.Pump(100);
				Assert.Equal(BSystem.VerificationStatus.NotConfirmed, status);
			}
			finally
			{
				Device.Stop();
				Device.ExternalServices.Remove(StoreBillingService.BindAction);
			}
		}
	}
}
