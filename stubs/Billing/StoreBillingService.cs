// Stand-in for the store's in-app billing service: lists the products it is given with their prices, has sold none of them and refuses every buy.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using Android.OS;
using Android.StandIn;
using Com.Android.Vending.Billing;

namespace SpeedtrapAlert.Billing
{
	/// <summary>A product of the store: type "inapp" or "subs", price in millionths of the currency unit.</summary>
	public record StoreProduct(string Id, string Type, string Title, string Description, long PriceMicros, string Currency);

	public class StoreBillingService : IInAppBillingServiceStub
	{
		public const string BindAction = "com.android.vending.billing.InAppBillingService.BIND";
		const int OK = 0, BILLING_UNAVAILABLE = 3, ITEM_UNAVAILABLE = 4, ERROR = 6, ITEM_NOT_OWNED = 8;

		public List<StoreProduct> Products { get; } = new List<StoreProduct>();

		/// <summary>Makes a store with these products the device's billing service, bound by its action.</summary>
		public static StoreBillingService Install(params StoreProduct[] products)
		{
			var store = new StoreBillingService();
			store.Products.AddRange(products);
			Device.ExternalServices[BindAction] = intent => store;
			return store;
		}

		public override int IsBillingSupported(int apiVersion, string packageName, string type)
			=> apiVersion >= 3 && (type == "inapp" || type == "subs") ? OK : BILLING_UNAVAILABLE;

		public override Bundle GetSkuDetails(int apiVersion, string packageName, string type, Bundle skusBundle)
		{
			var ids = skusBundle.GetStringArrayList("ITEM_ID_LIST") ?? new List<string>();
			var details = Products.Where(p => p.Type == type && ids.Contains(p.Id)).Select(p => JsonSerializer.Serialize(new Dictionary<string, object>
			{
				["productId"] = p.Id, ["type"] = p.Type, ["title"] = p.Title, ["description"] = p.Description,
				["price"] = (p.PriceMicros / 1000000m).ToString("0.00", CultureInfo.InvariantCulture) + " " + p.Currency,
				["price_amount_micros"] = p.PriceMicros, ["price_currency_code"] = p.Currency
			})).ToList();
			return Answer(OK, "DETAILS_LIST", details);
		}

		// This store takes no payment: the buy of a product it lists fails, one it does not list is unavailable.
		public override Bundle GetBuyIntent(int apiVersion, string packageName, string sku, string type, string developerPayload)
		{
			Device.Record("billing", $"buy of {sku} refused");
			return Answer(Products.Any(p => p.Id == sku && p.Type == type) ? ERROR : ITEM_UNAVAILABLE);
		}

		// Nothing was ever sold here, so no purchase is owned.
		public override Bundle GetPurchases(int apiVersion, string packageName, string type, string continuationToken)
		{
			Device.Record("billing", $"purchases of {packageName}: none");
			return Answer(OK, "INAPP_PURCHASE_DATA_LIST", new List<string>());
		}

		public override int ConsumePurchase(int apiVersion, string packageName, string purchaseToken) => ITEM_NOT_OWNED;

		static Bundle Answer(int responseCode, string key = null, IList<string> list = null)
		{
			var answer = new Bundle();
			answer.PutInt("RESPONSE_CODE", responseCode);
			if (key != null)
				answer.PutStringArrayList(key, list);
			return answer;
		}
	}
}
