/*
 * Checks through the Google Play in-app billing service whether the pro product is owned, and also
 * looks up product details, builds buy intents and consumes the purchase. A single
 * BServiceConnection is held in BConnection: Connect and VerifyOnStart create it only when none
 * exists, and Disconnect drops it so a later call can make a new one. VerifyOnStart ends in
 * OnVerifyOnStartConnected, which reads owned purchases with GetPurchases, stores a
 * VerificationStatus in LastResult and raises VerificationCompleted. Context must be set before
 * any call that connects or queries, because its package name goes into every service request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.App;

namespace SpeedtrapAlertAndroid.Billing
{
    public class BSystem
    {
        public const int GOOGLE_DIALOG_REQUEST_CODE_BUY = 1200;
        public const int ACTIVITY_REQUEST_CODE_BUY = 1210;
        /// <summary>
        /// Response codes returned by the billing service; only OK is tested here, against
        /// IsBillingSupported and against each GetPurchases page's RESPONSE_CODE.
        /// </summary>
        public const int BILLING_RESPONSE_RESULT_OK = 0;
        public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
        public const int BILLING_RESPONSE_RESULT_SERVICE_UNAVAILABLE = 2;
        public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;
        public const int BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE = 4;
        public const int BILLING_RESPONSE_RESULT_DEVELOPER_ERROR = 5;
        public const int BILLING_RESPONSE_RESULT_ERROR = 6;
        public const int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 7;
        public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

        /// <summary>
        /// Values of a purchase's purchaseState; only PURCHASED counts as owning the product.
        /// </summary>
        public const int PURCHASE_STATUS_PURCHASED = 0;
        public const int PURCHASE_STATUS_CANCELLED = 1;
        public const int PURCHASE_STATUS_REFUNDED = 2;

        /// <summary>
        /// Product id that VerifyOnStart and Consume look for among owned purchases.
        /// </summary>
        public const string IAP_ID = "com.braveria.speedtrapalert.pro";

        public BServiceConnection BConnection { get; protected set; } = null;
        public Context Context { get; set; } = null;

        /// <summary>
        /// Stays NotVerified until the first verification finishes; SetVerificationListener relies
        /// on this to decide whether to replay a result.
        /// </summary>
        protected VerificationStatus LastResult = VerificationStatus.NotVerified;

        public enum VerificationStatus
        {
            NotVerified,
            VerificationFailed,
            BillingNotAvailable,
            NotConfirmed,
            Confirmed
        }

        /// <summary>
        /// Reports Disconnected whenever no connection object exists, including after Disconnect.
        /// </summary>
        public BServiceConnection.ConnectionStates ConnectionState
        {
            get
            {
                if (BConnection != null)
                    return BConnection.ConnectionState;
                else
                    return BServiceConnection.ConnectionStates.Disconnected;
            }
        }

        /// <summary>
        /// When no connection exists, Connect runs on a background task and verification continues
        /// in the Connected handler. When a connection is already present, the handler is called at
        /// once with false, which records VerificationFailed.
        /// </summary>
        public void VerifyOnStart()
        {
            if(BConnection == null)
            {
                BConnection = new BServiceConnection(Context);
                BConnection.Connected += OnVerifyOnStartConnected;
                Task.Factory.StartNew(BConnection.Connect);
            }
            else
                OnVerifyOnStartConnected(BConnection, false);
        }

        /// <summary>
        /// Completes with the success flag from the connection's Connected event. If a connection
        /// already exists, it returns false at once without touching that connection.
        /// </summary>
        public Task<bool> Connect()
        {
            if(BConnection != null)
                return Task.FromResult(false);

            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            BConnection = new BServiceConnection(Context);
            BConnection.Connected += (object sender, bool e) =>
            {
                tcs.SetResult(e);
            };

            // The handler is attached before Connect is called, so the result is caught even if
            // the event fires during Connect; the task stays pending until the event fires.
            BConnection.Connect();

            return tcs.Task;
        }

        public void Disconnect()
        {
            if (BConnection != null)
            {
                BConnection.Disconnect();
                BConnection = null;
            }
        }

        /// <summary>
        /// Runs from the Connected event and sets LastResult. A failed connection gives
        /// VerificationFailed, unsupported billing gives BillingNotAvailable, and a null purchase
        /// list gives VerificationFailed. Otherwise the result is Confirmed if some purchase has
        /// IAP_ID and state PURCHASED, else NotConfirmed.
        /// </summary>
        protected async void OnVerifyOnStartConnected(object sender, bool e)
        {
            BServiceConnection connection = sender as BServiceConnection;
            if (e == true)
            {
                if (connection.Service.IsBillingSupported(3, Context.PackageName, "inapp") == BILLING_RESPONSE_RESULT_OK)
                {
                    List<InAppPurchase> purchases = await GetPurchases(Context, connection, "inapp");

                    if (purchases == null)
                        LastResult = VerificationStatus.VerificationFailed;
                    else
                    {
                        // For example, a single IAP_ID purchase with state 2 (refunded) gives
                        // NotConfirmed.
                        if (purchases.Any((p) => p.ProductId.Equals(IAP_ID) && (p.PurchaseState == PURCHASE_STATUS_PURCHASED)))
                            LastResult = VerificationStatus.Confirmed;
                        else
                            LastResult = VerificationStatus.NotConfirmed;
                    }
                }
                else
                    LastResult = VerificationStatus.BillingNotAvailable;
            }
            else
                LastResult = VerificationStatus.VerificationFailed;

            // Unsubscribes so that a later reconnect does not rerun verification; the result event
            // is raised afterwards in every branch.
            connection.Connected -= OnVerifyOnStartConnected;

            RaiseVerifiedEvent(LastResult);
        }

        /// <summary>
        /// Collects every owned purchase of the given type, following continuation tokens until no
        /// token is returned. A page with a non-OK code stops the loop: if nothing has been
        /// collected yet the result is null, otherwise the items gathered so far are returned.
        /// Entries that InAppPurchase.Create cannot parse are skipped.
        /// </summary>
        public static Task<List<InAppPurchase>> GetPurchases(Context context, BServiceConnection connection, string purchaseType)
        {
            return Task.Run(() =>
            {
                string continuationToken = null;
                Bundle response = null;
                InAppPurchase p;
                List<InAppPurchase> items = new List<InAppPurchase>();

                do
                {
                    response = connection.Service.GetPurchases(3, context.PackageName, purchaseType, continuationToken);
                    // A missing code reads as -1 and so counts as a failure.
                    int responseCode = response.GetInt("RESPONSE_CODE", -1);
                    if (responseCode == BILLING_RESPONSE_RESULT_OK)
                    {
                        foreach (var entry in response.GetStringArrayList("INAPP_PURCHASE_DATA_LIST"))
                        {
                            if ((p = InAppPurchase.Create(entry)) != null)
                                items.Add(p);
                        }
                        continuationToken = response.GetString("INAPP_CONTINUATION_TOKEN");
                    }
                    else
                    {
                        // For example, page one OK with 3 purchases and a token, then page two
                        // failing, returns those 3 purchases; page one failing returns null.
                        if (items.Count == 0)
                            items = null;
                        break;
                    }
                }
                while (!string.IsNullOrEmpty(continuationToken));
                return items;
            });
        }

        /// <summary>
        /// Queries details for one product id and returns the matching entry as an InAppProduct, or
        /// null when no entry matches. Parsing mirrors InAppProduct.Create but without its catch,
        /// so JSON or number errors fault the returned task.
        /// </summary>
        public Task<InAppProduct> GetInAppProperties(string iapType, string productId)
        {
            return Task.Run(() =>
            {
                Bundle skuDetails = new Bundle();
                skuDetails.PutStringArrayList("ITEM_ID_LIST", new List<string>() { productId });
                var result = BConnection.Service.GetSkuDetails(3, Context.PackageName, iapType, skuDetails);
                var responseList = result.GetStringArrayList("DETAILS_LIST");
                InAppProduct prop = null;
                Org.Json.JSONObject jObj;
                foreach (var thisResponse in responseList)
                {
                    jObj = new Org.Json.JSONObject(thisResponse);
                    if (jObj.GetString("productId") == productId)
                    {
                        prop = new InAppProduct();
                        prop.ProductId = jObj.GetString("productId");
                        prop.StoreName = jObj.GetString("title");
                        prop.StoreDescription = jObj.GetString("description");
                        prop.Price = jObj.GetString("price");
                        prop.IsSubscription = jObj.GetString("type").Equals("subs");
                        // Micros are millionths of the currency unit, so a price of 0.99 arrives
                        // as 990000.
                        prop.PriceAmountMicros = int.Parse(jObj.GetString("price_amount_micros"));
                        prop.CurrencyISOCode = jObj.GetString("price_currency_code");
                        break;
                    }
                }

                return prop;
            });
        }

        /// <summary>
        /// Asks the service for a buy intent and returns the PendingIntent stored under BUY_INTENT,
        /// which the caller must start. This needs an existing connection.
        /// </summary>
        public PendingIntent PurchaseProductIntent(string id, string iapType, string devPayload)
        {
            Bundle buyIntentBundle = BConnection.Service.GetBuyIntent(3, Context.PackageName, id, iapType, devPayload);
            return (PendingIntent)buyIntentBundle.GetParcelable("BUY_INTENT");
        }

        /// <summary>
        /// Opens its own connection, finds the first owned IAP_ID purchase in PURCHASED state,
        /// consumes it by its token and disconnects. Nothing runs when Connect returns false, which
        /// includes the case where a connection already exists.
        /// </summary>
        public async void Consume()
        {
            bool connected = await Connect();
            if (connected)
            {
                List<InAppPurchase> purchases = await GetPurchases(Context, BConnection, "inapp");
                // purchases is null when the first page failed; the null-conditional then leaves
                // nothing to consume.
                InAppPurchase purchaseToConsume = purchases?.FirstOrDefault((p) => p.ProductId.Equals(BSystem.IAP_ID) && (p.PurchaseState == BSystem.PURCHASE_STATUS_PURCHASED));

                //If the user bought the product, consume it
                if (purchaseToConsume != null)
                {
                    BConnection.Service.ConsumePurchase(3, Context.PackageName, purchaseToConsume.PurchaseToken);
                }

                Disconnect();
            }
        }

        public event EventHandler<VerificationStatus> VerificationCompleted;
        /// <summary>
        /// Adds the handler and, if a verification has already finished, calls it at once with
        /// LastResult, so listeners added late still get the outcome.
        /// </summary>
        public void SetVerificationListener(EventHandler<VerificationStatus> handler)
        {
            VerificationCompleted += handler;
            if (LastResult != VerificationStatus.NotVerified)
                handler.Invoke(this, LastResult);
        }
        /// <summary>
        /// Invokes each subscriber in turn, with this instance as sender.
        /// </summary>
        protected void RaiseVerifiedEvent(VerificationStatus result)
        {
            if (VerificationCompleted != null)
                foreach (EventHandler<VerificationStatus> handler in VerificationCompleted.GetInvocationList())
                    handler.Invoke(this, result);
        }

        public event EventHandler<bool> Connected;
        /// <summary>
        /// Forwards a connection result to subscribers of Connected and keeps the given sender.
        /// </summary>
        protected void RaiseConnectedEvent(object sender, bool result)
        {
            if (Connected != null)
                foreach (EventHandler<bool> handler in Connected.GetInvocationList())
                    handler.Invoke(sender, result);
        }
    }
}
