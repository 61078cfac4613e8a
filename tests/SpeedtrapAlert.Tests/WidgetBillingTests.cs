using System.Linq;
using Android.App;
using Android.StandIn;
using Android.Views;
using Android.Widget;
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

		/// <summary>
		/// Throws unless there is exactly one widget with exactly one setImageAlpha call.
		/// </summary>
		static int IconAlpha() => (int)Device.Widgets.Values.Single().Calls.Single(c => c.Method == "setImageAlpha").Value;

		static void Tap()
		{
			// Sends the click intent bound to the active icon, then runs queued work so the
			// service start or stop has happened before the asserts.
			Device.Widgets.Values.Single().ClickIntents[Resource.Id.ImagewidgetActive].Send();
			Device.RunPending();
		}

		[Fact]
		public void TheWidgetIconStartsAndStopsTheServiceOnlyWithPermission()
		{
			Device.Start(typeof(App).Assembly);
			// Removed before the first tap; finally adds it back so later tests keep the
			// permission.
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
			// Installed with no products, so the check cannot find a purchase.
			StoreBillingService.Install();
			try
			{
				Device.Start(typeof(App).Assembly);
				BSystem.VerificationStatus? status = null;
				App.Current.BSystem.SetVerificationListener((s, result) => status = result);
				// Polls up to 50 times 100 ms, about 5 s, for the listener's result.
				for (int i = 0; i < 50 && status == null; i++)
					Device.Pump(100);
				Assert.Equal(BSystem.VerificationStatus.NotConfirmed, status);
			}
			finally
			{
				Device.Stop();
				// Removing the bind action keeps the stub billing service out of later tests.
				Device.ExternalServices.Remove(StoreBillingService.BindAction);
			}
		}

		[Fact]
		public void ThePurchaseScreenShowsTheStoresPrice_AndTellsOfARefusedBuy()
		{
			// The price is in millionths: 2990000 shows as "2.99 EUR".
			StoreBillingService.Install(new StoreProduct(BSystem.IAP_ID, "inapp", "Pro", "All features", 2990000, "EUR"));
			try
			{
				Device.Launch(typeof(App).Assembly);
				Assert.True(Device.SelectMenuItem("nav_buy"));
				for (int i = 0; i < 50 && ((TextView)Device.FindView("purchase_price")).Text != "2.99 EUR"; i++)
					Device.Pump(100);
				Assert.Equal("2.99 EUR", ((TextView)Device.FindView("purchase_price")).Text);

				Device.FindView("purchase_go").PerformClick();
				Device.RunPending();
				Assert.Contains($"billing: buy of {BSystem.IAP_ID} refused", Device.Log);
				// The refusal must end with the connection-failed toast as the last log entry.
				Assert.Equal("toasted: " + Application.Context.GetString(Resource.String.msg_billing_connection_failed), Device.Log.Last());
				Assert.Equal(ViewStates.Gone, Device.FindView("purchase_thanks").Visibility);
			}
			finally
			{
				Device.Stop();
				Device.ExternalServices.Remove(StoreBillingService.BindAction);
			}
		}
	}
}
