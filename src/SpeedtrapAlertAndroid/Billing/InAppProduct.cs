/*
 * Holds the store details of one product and builds them from the JSON of a SKU details entry.
 */
using System;
using System.Text;
using Org.Json;

namespace SpeedtrapAlertAndroid.Billing
{
    public class InAppProduct
    {
        public string ProductId { get; set; } = null;
        public string StoreName { get; set; } = null;
        public string StoreDescription { get; set; } = null;
        public string Price { get; set; } = null;
        public bool IsSubscription { get; set; } = false;
        public int PriceAmountMicros { get; set; } = 0;
        public string CurrencyISOCode { get; set; } = null;
        /// <summary>
        /// Maps IsSubscription to the type strings the billing calls take: false gives inapp, true
        /// gives subs.
        /// </summary>
        public string IAPType
        {
            get
            {
                if (IsSubscription == false)
                    return InAppPurchase.IAP_TYPE_PRODUCT;
                else
                    return InAppPurchase.IAP_TYPE_SUBSCRIPTION;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the JSON is malformed, a required key is missing
        /// or price_amount_micros is not a valid int. A partly filled object is never returned.
        /// </summary>
        public static InAppProduct Create(string jsonData)
        {
            InAppProduct p = null;
            try
            {
                JSONObject obj = new JSONObject(jsonData);
                p = new InAppProduct();
                p.ProductId = obj.GetString("productId");
                p.StoreName = obj.GetString("title");
                p.StoreDescription = obj.GetString("description");
                p.Price = obj.GetString("price");
                // Only the exact type value subs marks a subscription.
                p.IsSubscription = obj.GetString("type").Equals("subs");
                p.PriceAmountMicros = int.Parse(obj.GetString("price_amount_micros"));
                p.CurrencyISOCode = obj.GetString("price_currency_code");
            }
            catch
            {
                p = null;
            }

            return p;
        }
    }
}
