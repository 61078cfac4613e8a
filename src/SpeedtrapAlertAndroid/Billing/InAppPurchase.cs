/*
 * Represents one owned purchase, parsed from a purchase-data JSON entry in the billing service's
 * purchase list.
 */
using System.Text;
using Org.Json;
using Android.OS;
using Android.Graphics;

namespace SpeedtrapAlertAndroid.Billing
{
    public class InAppPurchase
    {
        /// <summary>
        /// Type strings passed to the billing service to select products or subscriptions.
        /// </summary>
        public const string IAP_TYPE_PRODUCT = "inapp";
        public const string IAP_TYPE_SUBSCRIPTION = "subs";

        public string OrderId { get; set; } = null;
        public string PackageName { get; set; } = null;
        public string ProductId { get; set; } = null;
        public long PurchaseTime { get; set; } = 0;
        public int PurchaseState { get; set; } = 0;
        public string DeveloperPayload { get; set; } = null;
        public string PurchaseToken { get; set; } = null;

        /// <summary>
        /// Same values as the PURCHASE_STATUS constants in BSystem.
        /// </summary>
        public const int PURCHASE_STATUS_PURCHASED = 0;
        public const int PURCHASE_STATUS_CANCELLED = 1;
        public const int PURCHASE_STATUS_REFUNDED = 2;

        /// <summary>
        /// orderId and developerPayload are optional, since OptString yields an empty string when
        /// they are absent. Any other missing key or wrong type makes the whole result null, and
        /// GetPurchases then skips that entry.
        /// </summary>
        public static InAppPurchase Create(string jsonData)
        {
            InAppPurchase p = null;
            try
            {
                JSONObject obj = new Org.Json.JSONObject(jsonData);
                p = new InAppPurchase();
                p.OrderId = obj.OptString("orderId");
                p.PackageName = obj.GetString("packageName");
                p.ProductId = obj.GetString("productId");
                p.PurchaseTime = obj.GetLong("purchaseTime");
                p.PurchaseState = obj.GetInt("purchaseState");
                p.DeveloperPayload = obj.OptString("developerPayload");
                p.PurchaseToken = obj.GetString("purchaseToken");
            }
            catch 
            {
                p = null;
            }

            return p;
        }
    }
}
