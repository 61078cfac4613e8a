/*
 * Shows two option dialogs, each inflating a layout with one checkbox that starts from the current
 * app setting; nothing changes unless OK is pressed, and Cancel only closes the dialog. On OK the
 * megacity dialog saves the setting and then passes it to the warning system. The schedules dialog
 * sets the static schedule flag on speedtraps, saves the setting, and then forces the detection
 * system to refresh its speedtraps.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BraveRia;
using BraveRia.SpeedtrapAlert.Speedtraps;
using Android.Support.V7.App;

using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace SpeedtrapAlertAndroid.UIHelpers
{
    public static class AppDialogs
    {
        public static void ShowMegacityOption(Context context)
        {
            // Inflated with a null root because the dialog, not a parent view, hosts the layout.
            View DialogView = LayoutInflater.From(context).Inflate(Resource.Layout.dialog_megacity_option, null);

            CheckBox UseMegacity = DialogView.FindViewById<CheckBox>(Resource.Id.MC_UseMegacityMode);
            UseMegacity.Checked = App.Current.Settings.UseMegacityMode;

            AlertDialog dialog = new AlertDialog.Builder(context)
              .SetTitle(context.Resources.GetString(Resource.String.MEGACITYMODE_DLG_TITLE))
              .SetView(DialogView)
              .SetPositiveButton(context.Resources.GetString(Resource.String.DIALOG_BTN_OK), delegate (object dlg, DialogClickEventArgs ev)
              {
                  App.Current.Settings.UseMegacityMode = UseMegacity.Checked;
                  // Reads back the value just stored, so the warning system gets the same value
                  // the settings now hold.
                  App.Current.WarningSystem.SetMegacityMode(App.Current.Settings.UseMegacityMode);
              })
              .SetNegativeButton(context.Resources.GetString(Resource.String.DIALOG_BTN_CANCEL), delegate { })
              .Create();

            dialog.Show();
        }

        public static void ShowSchedulesOption(Context context)
        {
            View DialogView = LayoutInflater.From(context).Inflate(Resource.Layout.dialog_schedule_option, null);

            CheckBox UseSchedule = DialogView.FindViewById<CheckBox>(Resource.Id.SC_UseScheduleMode);
            UseSchedule.Checked = App.Current.Settings.UseRadarsSchedules;

            AlertDialog dialog = new AlertDialog.Builder(context)
              .SetTitle(context.Resources.GetString(Resource.String.TFP_DLG_TITLE))
              .SetView(DialogView)
              .SetPositiveButton(context.Resources.GetString(Resource.String.DIALOG_BTN_OK), delegate (object dlg, DialogClickEventArgs ev)
              {
                  Speedtrap.UseSchedules = UseSchedule.Checked;
                  App.Current.Settings.UseRadarsSchedules = UseSchedule.Checked;
                  // Runs last, after both the static flag and the saved setting hold the new
                  // choice.
                  App.Current.DetectionSystem.ForceSpeedtrapsUpdate();
              })
              .SetNegativeButton(context.Resources.GetString(Resource.String.DIALOG_BTN_CANCEL), delegate { })
              .Create();

            dialog.Show();
        }
    }
}
