/*
 * Shows the user's alerts in a reorderable RecyclerView and keeps that list, the alerts manager
 * and the detection system in step. `Alerts` is this screen's own ObservableCollection, seeded
 * from `AlertsManager.Alerts`. Its CollectionChanged events and each alert's PropertyChanged
 * events are turned into adapter notifications. Editing, adding and deleting go through a round
 * trip to AlertActivity that ends in OnActivityResult. Dragging a row reassigns its priority from
 * its new neighbours, and the switch on a row enables or disables that alert's speedtraps. A reset
 * restores a regional default list in several awaited stages, and ListResetInProgress blocks the
 * add and reset menu items while it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Support.Design.Widget;
using Android.Widget;
using Android.Locations;
using Android.Support.V7.App;
using BraveRia.SpeedtrapAlert;
using BraveRia.SpeedtrapAlert.Alerts;
using SpeedtrapAlertAndroid.UIHelpers;
using SpeedtrapAlertAndroid.Graphics;
using System.Collections.ObjectModel;
using Android.Support.V7.Widget;
using Android.Content;
using BraveRia.SpeedtrapAlert.POI;
using Android.Support.V7.Widget.Helper;
using System.Collections.Specialized;
using System.ComponentModel;
using BraveRia.SpeedtrapAlert.RadarSources;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace SpeedtrapAlertAndroid.Activities {

    [Activity(Name = "com.braveria.speedtrapalert.AlertsListActivity", Label = "@string/settings_alerts_title")]
    public class AlertsListActivity : BaseActivity {

        private const int RES_ID_LAYOUT_ACTIVITY = Resource.Layout.alertslist;
        /// <summary>
        /// Request code shared by the add and edit launches, so OnActivityResult tells them apart
        /// only by the ACTION extra.
        /// </summary>
        private const int REQUEST_CODE_EDIT_ALERT = 50;

        private RecyclerView AlertsList;
        private AlertsListAdapter Adapter;
        private RecyclerTouchHelper<Alert> TouchHelper;
        /// <summary>
        /// The adapter and the touch helper both receive this collection, so a Move raised on it
        /// reaches the adapter through OnCollectionChanged.
        /// </summary>
        private ObservableCollection<Alert> Alerts;

        /// <summary>
        /// Set at the start of ResetAlertsList and cleared only at its very end, after the second
        /// adapter binding.
        /// </summary>
        private bool ListResetInProgress;
        
        protected override int LayoutResource {
            get { return RES_ID_LAYOUT_ACTIVITY; }
        }

        /// <summary>
        /// Counts speedtraps per alert by grouping on the alert reference; speedtraps with no alert
        /// are counted under Guid.Empty. For example, three speedtraps of alert A and one with a
        /// null alert give {A.Id: 3, Guid.Empty: 1}.
        /// </summary>
        protected Dictionary<Guid, int> AmountStats() {

            return App.Current.DetectionSystem.Speedtraps
            .GroupBy(st => st.Alert)
            .Select(grp => new { Alert = grp.Key, Number = grp.Count() })
            .ToDictionary(g => g.Alert != null ? g.Alert.Id : Guid.Empty, g => g.Number);
        }

        /// <summary>
        /// The dialog is shown at once and geocoding continues after it. The Yes handler reads the
        /// captured `region` when tapped, so a tap before the lookup finishes falls back to
        /// RegionSystem.Region.
        /// </summary>
        protected async void ConfirmListReset() {

            string region = null;

            new AlertDialog.Builder(this)
            .SetTitle(Resources.GetString(Resource.String.alert_confirm_reset_dialog_title))
            .SetMessage(Resources.GetString(Resource.String.alert_confirm_reset_dialog_message))
            .SetPositiveButton(Resources.GetString(Resource.String.app_button_label_yes), (object sender, DialogClickEventArgs e) => {

                ResetAlertsList(String.IsNullOrEmpty(region) ? App.Current.RegionSystem.Region : region);
            })
            .SetNegativeButton(Resources.GetString(Resource.String.app_button_label_no), (EventHandler<DialogClickEventArgs>)null)
            .Show();


            AleLocation last = App.Current.TrackingSystem.LastKnownLocation;

            // With no last known location, a geocoder exception or no address, region stays null
            // and the reset uses the region system's region.
            if (last != null) {

                var geocoder = new Geocoder(this);

                try {

                    var addressList = await geocoder.GetFromLocationAsync(last.Latitude, last.Longitude, 1);

                    if (addressList.Any()) {

                        // Only the first address is used; its country code is upper-cased before
                        // being passed as the region.
                        region = addressList.First().CountryCode.ToUpper();
                    }

                } catch {

                    region = null;
                }
            }
        }

        /// <summary>
        /// The adapter is told of the removal before the clear because Clear raises a Reset action,
        /// which OnCollectionChanged does not handle.
        /// </summary>
        protected void ClearList() {

            Adapter.NotifyItemRangeRemoved(0, Alerts.Count);

            foreach (Alert alert in Alerts) {

                alert.PropertyChanged -= OnPropertyChanged;
            }

            Alerts.Clear();
        }

        /// <summary>
        /// Order matters here. Warnings stop first, then the speedtraps of the realtime source are
        /// removed and its id set emptied, then those of every other source. Only after that is the
        /// default list restored for the region and current language.
        /// </summary>
        protected async void ResetAlertsList(string region) {

            ListResetInProgress = true;

            ClearList();

            App.Current.WarningSystem.Shutdown();
            App.Current.DetectionSystem.RemoveSpeedtraps(new RadarSource[] { App.Current.RadarSourcesManager.RealtimeSource });
            App.Current.DetectionSystem.RealtimeSpeedtrapsIds.Clear();
            App.Current.DetectionSystem.RemoveSpeedtraps(App.Current.RadarSourcesManager.Sources);
            
            App.Current.AlertsManager.RestoreAlertsList(region, App.Current.RegionSystem.Language);

            // Pictograms are reloaded off the UI thread for every icon index used by an alert or a
            // POI type, since the restored list may use icons not loaded before.
            await Task.Factory.StartNew(() => {

                var iconIds = App.Current.AlertsManager.Alerts.Select(a => a.IconIndex).Union(App.Current.AlertsManager.POITypes.Select(pt => pt.Value.IconIndex)).ToArray();

                App.Current.GraphicSystem.LoadMarkerModifiers();

                App.Current.GraphicSystem.LoadSpeedtrapSmallIcons();
                App.Current.GraphicSystem.LoadSpeedtrapsPictograms(iconIds.Distinct());
                App.Current.GraphicSystem.NotifyChanges(GraphicSystemChange.Pictogram);
            });

            // The realtime source's first-success flag is cleared before realtimes are reloaded
            // around the last known location.
            if (App.Current.Settings.UseRealtimeAlerts) {

                App.Current.RadarSourcesManager.RealtimeSource.FirstRealtimeRequestSuccess = false;

                App.Current.TrackingSystem.LoadRealtimes(App.Current.TrackingSystem.LastKnownLocation, true);
            }

            // The activity may have been closed during the await above, so the UI is rebuilt only
            // if it is still alive.
            if (!IsFinishing) {

                Alerts = new ObservableCollection<Alert>(App.Current.AlertsManager.Alerts);
                Alerts.CollectionChanged += OnCollectionChanged;
                // Handlers are attached to the manager's alerts, which are the same objects the
                // new collection holds.
                App.Current.AlertsManager.Alerts.ForEach(a => { a.PropertyChanged += OnPropertyChanged; });

                // First binding passes no counts, because the speedtraps were removed above and
                // the sources are not loaded yet.
                Adapter.SetDataSources(Alerts, null, App.Current.GraphicSystem.SpeedtrapMarkerIcons, App.Current.GraphicSystem.PriorityLevels, false);
                
                TouchHelper.ViewModel = Alerts;

                await Task.Factory.StartNew(() => {

                    DateTime today = DateTime.Now;

                    // Only active sources whose NeedsUpdate(today) returns false are reloaded from
                    // their binary files.
                    var upToDateSources = App.Current.RadarSourcesManager.Sources
                    .Where(s => s.Active && !s.NeedsUpdate(today))
                    .ToArray();

                    App.Current.RadarSourcesManager.LoadFromBinaryFiles(upToDateSources);
                });

                if (!IsFinishing) {

                    // Second binding supplies the counts computed after loading. If the activity
                    // finished meanwhile, this and the flag reset are skipped.
                    Adapter.SetDataSources(Alerts, AmountStats(), App.Current.GraphicSystem.SpeedtrapMarkerIcons, App.Current.GraphicSystem.PriorityLevels, true);
                    ListResetInProgress = false;
                }
            }
        }

        /// <summary>
        /// Informational dialog; its OK button has no handler.
        /// </summary>
        protected void ShowDangerousParamsMessage() {

            new AlertDialog.Builder(this)
                .SetTitle(Resources.GetString(Resource.String.app_alert_dangerous_params_title))
                .SetMessage(Resources.GetString(Resource.String.app_alert_dangerous_params_message))
                .SetPositiveButton(Resources.GetString(Resource.String.app_ok), (EventHandler<DialogClickEventArgs>)null)
                .Show();
        }

        #region Actitity life cycle

        protected override void OnCreate(Bundle savedInstanceState) {

            base.OnCreate(savedInstanceState);

            App.Current.LocationServiceStopped += OnLocationServiceStopped;

            // The collection copies the manager's current order; later add and delete results rely
            // on both lists keeping the same order.
            Alerts = new ObservableCollection<Alert>(App.Current.AlertsManager.Alerts);
            Alerts.CollectionChanged += OnCollectionChanged;
            App.Current.AlertsManager.Alerts.ForEach(a => { a.PropertyChanged += OnPropertyChanged; });

            AlertsList = FindViewById<RecyclerView>(Resource.Id.aledroid_alertslist_list);

            AlertsList.SetLayoutManager(new LinearLayoutManager(this));
            
            Adapter = new AlertsListAdapter(Alerts, AmountStats(), App.Current.GraphicSystem.SpeedtrapMarkerIcons, App.Current.GraphicSystem.PriorityLevels);
            Adapter.AlertClick += OnAlertClick;
            Adapter.AlertActivation += OnAlertActivation;

            TouchHelper = new RecyclerTouchHelper<Alert>(Alerts);
            TouchHelper.Reorder += OnListReorder;

            // RecyclerTouchHelper serves as the ItemTouchHelper callback, which enables drag
            // gestures on the list. Its Reorder event is handled by OnListReorder.
            new ItemTouchHelper(TouchHelper).AttachToRecyclerView(AlertsList);
            AlertsList.SetAdapter(Adapter);

            // Drawing system bar backgrounds requires Lollipop or later, hence the version check.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) {

                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            }

            App.Current.DetectionSystem.SpeedtrapsChanged += OnDetectionSystemSpeedtrapsChanged;
        }

        /// <summary>
        /// Detaches every handler attached in OnCreate, including each alert's PropertyChanged
        /// handler.
        /// </summary>
        protected override void OnDestroy() {

            TouchHelper.Reorder -= OnListReorder;

            Adapter.AlertClick -= OnAlertClick;
            Adapter.AlertActivation -= OnAlertActivation;

            App.Current.DetectionSystem.SpeedtrapsChanged -= OnDetectionSystemSpeedtrapsChanged;
            App.Current.LocationServiceStopped -= OnLocationServiceStopped;

            App.Current.AlertsManager.Alerts.ForEach(a => { a.PropertyChanged -= OnPropertyChanged; });

            base.OnDestroy();
        }

        #endregion

        #region UI events

        public override bool OnCreateOptionsMenu(IMenu menu) {

            MenuInflater.Inflate(Resource.Menu.alerts_list, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {

            switch (item.ItemId) {

                case Android.Resource.Id.Home:

                    Finish();

                    return true;

                case Resource.Id.aletslist_add:

                    // Adding is ignored during a reset, because the collection is replaced partway
                    // through it.
                    if (!ListResetInProgress) {

                        StartActivityForResult(new Intent(this, typeof(AlertActivity)), REQUEST_CODE_EDIT_ALERT, null);
                    }

                    return true;

                case Resource.Id.aletslist_megacity_options:

                    AppDialogs.ShowMegacityOption(this);

                    return true;

                case Resource.Id.aletslist_schedules_options:

                    AppDialogs.ShowSchedulesOption(this);

                    return true;

                case Resource.Id.aletslist_reset:

                    if (!ListResetInProgress) {

                        ConfirmListReset();
                    }

                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Expects the extras ACTION, ID, APPLY_PARAMS and TOALLPROPS. The ID must already be in
        /// AlertsManager.Alerts, so the manager has been updated before this runs, and its index is
        /// reused for the local collection.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) {

            if (resultCode == Result.Ok && data != null && requestCode == REQUEST_CODE_EDIT_ALERT) {

                Guid id;

                var action = data.GetStringExtra("ACTION");

                if (Guid.TryParse(data.GetStringExtra("ID"), out id)) {

                    var index = App.Current.AlertsManager.Alerts.FindIndex(a => a.Id == id);

                    if (index >= 0) {

                        if (action != null) {

                            switch (action) {

                                case "CHANGE":
                                    
                                    Alert alert = App.Current.AlertsManager.Alerts[index];

                                    // Makes sure the alert's pictogram is loaded, since its icon
                                    // may have been changed in the editor.
                                    App.Current.GraphicSystem.AddSpeedtrapPictogram(App.Current.AlertsManager.Alerts[index].IconIndex);

                                    if (alert.HasDangerousParameters) {

                                        // The flag is cleared before the message is shown, so the
                                        // warning appears once per edit.
                                        alert.HasDangerousParameters = false;

                                        ShowDangerousParamsMessage();
                                    }

                                    // Forwards the APPLY_PARAMS list and the TOALLPROPS flag
                                    // (false when absent) to the manager with the edited alert.
                                    App.Current.AlertsManager.ApplyAlertsParameters(alert, data.GetStringArrayListExtra("APPLY_PARAMS"), data.GetBooleanExtra("TOALLPROPS", false));
                                    break;

                                case "ADD":
                                    
                                    alert = App.Current.AlertsManager.Alerts[index];

                                    // The new alert goes at the manager's index. For example,
                                    // index 5 with 5 local items means it is appended.
                                    if (index < Alerts.Count)
                                        Alerts.Insert(index, alert);
                                    else
                                        Alerts.Add(alert);

                                    App.Current.GraphicSystem.AddSpeedtrapPictogram(App.Current.AlertsManager.Alerts[index].IconIndex);

                                    if (alert.HasDangerousParameters) {

                                        alert.HasDangerousParameters = false;

                                        ShowDangerousParamsMessage();
                                    }

                                    App.Current.AlertsManager.ApplyAlertsParameters(alert, data.GetStringArrayListExtra("APPLY_PARAMS"), data.GetBooleanExtra("TOALLPROPS", false));
                                    break;

                                case "DELETE":

                                    App.Current.AlertsManager.RemoveAlert(id);
                                    // Removes from the local collection at the manager's index, so
                                    // this relies on both lists sharing one order.
                                    Alerts.RemoveAt(index);
                                    break;
                            }
                        }

                        // Runs for any known ID, even with a null or unrecognised action. The list
                        // is saved and detection updated off the UI thread, then the counts are
                        // refreshed.
                        await Task.Factory.StartNew(() => {
                        
                            App.Current.AlertsManager.SaveAlertsList();
                            App.Current.DetectionSystem.UpdateAlerts();
                        });

                        Adapter.SetAmountStats(AmountStats());
                    }
                }
            }
        }

        /// <summary>
        /// Move, Add and Remove are forwarded to the adapter, and Reset and Replace are ignored.
        /// Added items get a PropertyChanged handler and removed items lose it.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {

            switch (e.Action) {
                case NotifyCollectionChangedAction.Move:
                    Adapter.NotifyItemMoved(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Add:

                    foreach (Alert a in e.NewItems) {

                        a.PropertyChanged += OnPropertyChanged;
                    }

                    RunOnUiThread(() => Adapter.NotifyItemInserted(e.NewStartingIndex));
                    break;
                case NotifyCollectionChangedAction.Remove:

                    RunOnUiThread(() => Adapter.NotifyItemRemoved(e.OldStartingIndex));

                    foreach (Alert a in e.OldItems) {

                        a.PropertyChanged -= OnPropertyChanged;
                    }
                    break;
            }
        }

        /// <summary>
        /// `e` indexes the dragged alert at its new position. Moves stay disabled until the new
        /// priority is saved. With one alert nothing changes and nothing is saved.
        /// </summary>
        private async void OnListReorder(object sender, int e) {

            TouchHelper.EnableMove = false;

            int lastIndex = Alerts.Count - 1;

            if (lastIndex > 0) {

                AlertPriority movePriority = Alerts[e].Priority;

                // When every alert shares one priority, only the ends act. At the top the alert
                // goes one enum step up, or if already Maximum all others drop to High. At the
                // bottom it goes one step down, or if already Low all others rise to Medium. A
                // middle position changes nothing.
                if (Alerts.All(a => a.Priority == movePriority)) {

                    if (e == 0) {

                        if (movePriority == AlertPriority.Maximum) {

                            foreach (Alert a in Alerts.Skip(1)) {

                                a.Priority = AlertPriority.High;
                            }

                        } else {

                            Alerts[e].Priority = (AlertPriority)(movePriority + 1);
                        }

                    } else if (e == lastIndex) {

                        if (movePriority == AlertPriority.Low) {

                            foreach (Alert a in Alerts.Take(lastIndex)) {

                                a.Priority = AlertPriority.Medium;
                            }

                        } else {

                            Alerts[e].Priority = (AlertPriority)(movePriority - 1);
                        }
                    }

                } else {

                    // Mixed priorities: at the top the alert ends up Maximum, and at the bottom it
                    // ends up Low. In the middle it takes its neighbours' shared priority,
                    // otherwise the one below it. For example, neighbours Maximum above and Low
                    // below give Low.
                    if (e == 0) {

                        if (Alerts[e + 1].Priority < AlertPriority.Maximum) {

                            Alerts[e].Priority = AlertPriority.Maximum;

                        } else {

                            if (Alerts[e].Priority < Alerts[e + 1].Priority) {

                                Alerts[e].Priority = Alerts[e + 1].Priority;
                            }
                        }

                    } else if (e == lastIndex) {

                        if (Alerts[e - 1].Priority > AlertPriority.Low) {

                            Alerts[e].Priority = AlertPriority.Low;

                        } else {

                            if (Alerts[e].Priority > Alerts[e - 1].Priority) {

                                Alerts[e].Priority = Alerts[e - 1].Priority;
                            }
                        }

                    } else if (Alerts[e - 1].Priority == Alerts[e + 1].Priority) {

                        Alerts[e].Priority = Alerts[e - 1].Priority;

                    } else {

                        Alerts[e].Priority = Alerts[e + 1].Priority;
                    }
                }

                await Task.Factory.StartNew(() => {

                    // Saves with the local collection, so the dragged order is what gets stored.
                    App.Current.AlertsManager.SaveAlertsList(Alerts);
                });
            }

            TouchHelper.EnableMove = true;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {

            // Alerts not in the local collection are ignored.
            var index = Alerts.IndexOf(sender as Alert);

            if (index >= 0) {

                Adapter.NotifyItemChanged(index);
            }
        }

        private void OnAlertClick(object sender, Guid e) {

            Intent intent = new Intent(this, typeof(AlertActivity));

            // Only editing passes an ID; the add menu starts the same activity without one.
            intent.PutExtra("ID", e.ToString());

            StartActivityForResult(intent, REQUEST_CODE_EDIT_ALERT, null);
        }

        private async void OnAlertActivation(object sender, AlertActivationEventArgs e) {

            // The switch is locked until the save and speedtrap update finish, so taps cannot
            // overlap. It is unlocked even if no alert matches the id.
            e.Toggle.Clickable = false;

            Alert a = Alerts.FirstOrDefault(al => al.Id == e.Id);

            if (a != null) {

                a.Active = e.IsChecked;

                if (e.IsChecked) {

                    await Task.Run(() => {

                        App.Current.AlertsManager.SaveAlertsList();

                        // Collects codes of disabled POI types this alert applies to and passes
                        // them with the alert when its speedtraps are enabled. For example, POI
                        // types 3 and 7 disabled, with the alert applied to 7 only, give [7].
                        int[] disabledPOI = App.Current.AlertsManager.POITypes.Where(kv => kv.Value.Disabled && a.AppliedToCode(kv.Key)).Select(kv => kv.Key).ToArray();

                        App.Current.DetectionSystem.EnableSpeedtraps(a, disabledPOI);
                    });

                } else {

                    // Turning an alert off shows the dangerous-parameters dialog before its
                    // speedtraps are disabled.
                    ShowDangerousParamsMessage();

                    await Task.Run(() => {

                        App.Current.AlertsManager.SaveAlertsList();
                        App.Current.DetectionSystem.DisableSpeedtraps(a);
                    });
                }
            }

            e.Toggle.Clickable = true;
        }

        private void OnDetectionSystemSpeedtrapsChanged(object sender, EventArgs e) {

            // The counts are recomputed and applied inside the RunOnUiThread callback, because the
            // adapter is updated there.
            RunOnUiThread(() => Adapter.SetAmountStats(AmountStats()));
        }

        #endregion
    }
}
