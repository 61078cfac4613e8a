/*
 * Home-screen widget whose icon toggles the location service; the icon is drawn fully opaque while
 * the service runs and about half transparent otherwise. Each update rebuilds the views for every
 * instance of this provider and wires two clicks: the description text sends a standard update
 * broadcast back here, and the icon sends a private action. OnReceive handles that action by
 * stopping a running service, or else by checking location permission, warning when TPEnd has
 * passed, and starting the service.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics;
using Android.Views;
using Android.Widget;
using BraveRia;
using SpeedtrapAlertAndroid.Services;
using System;

namespace SpeedtrapAlertAndroid.Widgets
{
    [BroadcastReceiver(Label = "Speedtrap Alert widget 1x1")]
    [IntentFilter(new[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/appwidgetprovider")]
    public class AppWidget : AppWidgetProvider
    {
        // Private action carried by the icon's click intent and matched in OnReceive.
        private const string WIDGET_CLICK = "WidgetClickTag";

        public static RemoteViews BuildRemoteViews(Context context, int[] appWidgetIds, int opacity)
        {
            RemoteViews widgetView = new RemoteViews(context.PackageName, Resource.Layout.appwidget);

            SetIconOpacity(widgetView, opacity);
            RegisterClicks(context, appWidgetIds, widgetView);

            return widgetView;
        }

        private static void SetIconOpacity(RemoteViews widgetView, int opacity)
        {
            // Alpha runs from 0 to 255 and is applied by calling setImageAlpha on the image view.
            widgetView.SetInt(Resource.Id.ImagewidgetActive, "setImageAlpha", opacity);
        }

        private static void RegisterClicks(Context context, int[] appWidgetIds, RemoteViews widgetView)
        {
            var updateIntent = new Intent(context, typeof(AppWidget));
            updateIntent.SetAction(AppWidgetManager.ActionAppwidgetUpdate);
            updateIntent.PutExtra(AppWidgetManager.ExtraAppwidgetIds, appWidgetIds);
            // UpdateCurrent keeps a matching pending intent but replaces its extras, so the latest
            // widget ids are sent.
            PendingIntent updatePendingIntent = PendingIntent.GetBroadcast(context, 0, updateIntent, PendingIntentFlags.UpdateCurrent);
            widgetView.SetOnClickPendingIntent(Resource.Id.TextwidgetDesc, updatePendingIntent);
            widgetView.SetOnClickPendingIntent(Resource.Id.ImagewidgetActive, GetPendingSelfIntent(context, AppWidget.WIDGET_CLICK));
        }

        private static PendingIntent GetPendingSelfIntent(Context context, string action)
        {
            Intent intent = new Intent(context, typeof(AppWidget));
            intent.SetAction(action);
            // Request code 0 with no flags; the action string is what OnReceive matches on.
            return PendingIntent.GetBroadcast(context, 0, intent, 0);
        }

        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            // Uses the provider's own component name, so the update covers all its widget
            // instances, not only the ids passed in.
            ComponentName thisWidget = new ComponentName(context, Java.Lang.Class.FromType(typeof(AppWidget)).Name);

            // 255 is fully opaque, 128 about half.
            appWidgetManager.UpdateAppWidget(thisWidget, BuildRemoteViews(context, appWidgetIds, App.ServiceIsRunning ? 255 : 128));

            base.OnUpdate(context, appWidgetManager, appWidgetIds);
        }

        public override void OnReceive(Context context, Intent intent)
        {
            if (WIDGET_CLICK.Equals(intent.Action))
            {
                if (App.ServiceIsRunning)
                {
                    Intent serviceIntent = new Intent(App.Context, typeof(SpeedtrapAlertLocationService));
                    // Stopping is done by sending this action to the service rather than by
                    // stopping it here.
                    serviceIntent.SetAction(Constants.ALERTSERVICE_SERVICE_STOP_FOREGROUND);
                    App.Context.StartService(serviceIntent);
                }
                else
                {
                    if (ContextCompat.CheckSelfPermission(App.Context, Android.Manifest.Permission.AccessFineLocation) == (int)Permission.Granted)
                    {
                        // The warning does not block the start; the service is started either way
                        // once permission is held.
                        if (DateTime.UtcNow > App.Current.Settings.TPEnd)
                        {
                            Toast.MakeText(App.Context, Resource.String.MSG_LoadTrapsWarning, ToastLength.Long).Show();
                        }

                        App.Current.StartLocationService(LaunchMethod.Widget);
                    }
                    else
                    {
                        Toast.MakeText(App.Context, Resource.String.MSG_ObtainPermissionsWarning, ToastLength.Long).Show();
                    }
                }
            }
            // Called for every broadcast, so standard widget actions still reach OnUpdate through
            // the base class.
            base.OnReceive(context, intent);
        }
    }
}
