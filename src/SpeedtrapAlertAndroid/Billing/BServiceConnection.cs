/*
 * Binds to the Play Store's in-app billing service and tracks the binding with a four-value state.
 * Connect starts a bind only from Disconnected. Android then calls OnServiceConnected, which wraps
 * the binder as the billing interface and raises Connected with whether that worked. Disconnect
 * unbinds only from Connected and clears Service.
 */
using Android.Content;
using Android.OS;
using Com.Android.Vending.Billing;
using System;

namespace SpeedtrapAlertAndroid.Billing
{
    public class BServiceConnection : Java.Lang.Object, IServiceConnection
    {
        public event EventHandler<bool> Connected;
        public event EventHandler<bool> Purchased;

        public enum ConnectionStates { Disconnected, Connecting, Disconnecting, Connected }

        public Context Context { get; set; }
        public IInAppBillingService Service { get; protected set; } = null;
        public ConnectionStates ConnectionState { get; protected set; } = ConnectionStates.Disconnected;

        public BServiceConnection(Context context)
        {
            Context = context;
        }

        public void Connect()
        {
            // Repeated Connect calls do nothing until the state returns to Disconnected, so the
            // service is not bound twice.
            if (ConnectionState == ConnectionStates.Disconnected)
            {
                ConnectionState = ConnectionStates.Connecting;

                Intent intent = new Intent("com.android.vending.billing.InAppBillingService.BIND").SetPackage("com.android.vending");
                if (intent != null)
                {
                    Context.BindService(intent, this, Bind.AutoCreate);
                }
            }
        }

        public void Disconnect()
        {
            if (ConnectionState == ConnectionStates.Connected)
            {
                ConnectionState = ConnectionStates.Disconnecting;
                Context.UnbindService(this);
                Service = null;
            }
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            try
            {
                Service = IInAppBillingServiceStub.AsInterface(service);
            }
            catch
            {
                Service = null;
            }

            // The state becomes Connected even when wrapping failed, so Disconnect can still
            // unbind. Listeners learn of the failure from the false event argument.
            ConnectionState = ConnectionStates.Connected;

            RaiseConnectedEvent(Service != null);
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            // Android calls this when the service is lost. Only the state is reset, so a later
            // Connect can bind again.
            ConnectionState = ConnectionStates.Disconnected;
        }

        protected void RaiseConnectedEvent(bool result)
        {
            Connected?.Invoke(this, result);
        }

        protected void RaisePurchasedEvent(bool result)
        {
            Purchased?.Invoke(this, result);
        }

    }
}
