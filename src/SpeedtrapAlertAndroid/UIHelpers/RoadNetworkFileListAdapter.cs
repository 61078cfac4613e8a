/*
 * Binds a view model's list of road network files to a RecyclerView, inflating a given row layout
 * and filling each row's name, description, size, version, switch, update button, error and
 * progress views from the matching item. The constructor attaches caller-supplied handlers to each
 * item's PropertyChanged and to the collection's CollectionChanged, so the caller decides how
 * changes reach the adapter. Every view holder's events are routed through the adapter and
 * re-raised as adapter events. For activation, the item's active state is set first.
 */
using System;
using System.ComponentModel;
using Android.Support.V7.Widget;
using Android.Views;
using BraveRia.SpeedtrapAlert.ViewModel;

using RoadNetworkFileViewModel = BraveRia.SpeedtrapAlert.ViewModel.RoadNetworkFileViewModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using BraveRia.SpeedtrapAlert.RoadNetwork;

namespace SpeedtrapAlertAndroid.UIHelpers
{
    public class RoadNetworkFileListAdapter : RecyclerView.Adapter
    {

        private RoadNetworkManagerViewModel ViewModel;
        private int ListItemResourceId;
        PropertyChangedEventHandler ItemChanged;
        NotifyCollectionChangedEventHandler ListChanged;

        /// <summary>
        /// Only items present at construction get ItemChanged attached here. Items added later are
        /// not subscribed by this adapter.
        /// </summary>
        public RoadNetworkFileListAdapter(int listItemResId, RoadNetworkManagerViewModel viewModel, PropertyChangedEventHandler itemChanged, NotifyCollectionChangedEventHandler listChanged) : base()
        {
            ItemChanged = itemChanged;
            ListChanged = listChanged;

            ViewModel = viewModel;
            ListItemResourceId = listItemResId;
            foreach (var item in viewModel.Items)
                item.PropertyChanged += ItemChanged;
            ViewModel.Items.CollectionChanged += ListChanged;
        }

        public override int ItemCount
        {
            get
            {
                return ViewModel.Items.Count;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflated without attaching to the parent, as RecyclerView adds the row itself.
            var itemView = LayoutInflater.From(parent.Context).Inflate(ListItemResourceId, parent, false);
            RoadNetworkFileViewHolder holder = new RoadNetworkFileViewHolder(itemView);
            holder.Activation += OnActivation;
            holder.Click += OnClick;
            holder.Update += OnUpdate;
            holder.ContextMenuClick += OnContextMenuClick;
            return holder;
        }

        /// <summary>
        /// A null payload list means a full rebind. With non-null payloads the text, switch, button
        /// and error views are left as they are, and only the progress views below are refreshed.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position, IList<Java.Lang.Object> payloads)
        {
            if (payloads != null) base.OnBindViewHolder(holder, position, payloads);
            var theHolder = holder as RoadNetworkFileViewHolder;
            var item = ViewModel.Items[position];
            bool fullUpdate = payloads == null;

            // The holder points at no item while its widgets are being set. It is pointed at the
            // new item only at the end.
            theHolder.ViewModel = null;
            if (fullUpdate)
            {
                theHolder.Name.Text = item.Name;
                theHolder.Description.Text = item.Description;
                theHolder.Description.Visibility = string.IsNullOrEmpty(item.Description) ? ViewStates.Gone : ViewStates.Visible;
                theHolder.Size.Text = item.SizeFormatted;
                theHolder.Version.Text = item.FileInfoFormatted;
                // The switch shows the item's active flag but accepts taps only once the file is
                // Loaded.
                if (theHolder.IsActiveSwitch != null) { theHolder.IsActiveSwitch.Checked = item.Active; theHolder.IsActiveSwitch.Clickable = item.LoadState == RoadNetworkFileLoadState.Loaded; }
                // The update button appears when an update is required or when nothing has been
                // loaded yet (state Empty).
                if (theHolder.UpdateButton != null) theHolder.UpdateButton.Visibility = (item.UpdateRequired || item.LoadState == RoadNetworkFileLoadState.Empty) ? ViewStates.Visible : ViewStates.Gone;
                if (theHolder.LastError != null) { theHolder.LastError.Visibility = !string.IsNullOrEmpty(item.LastError) ? ViewStates.Visible : ViewStates.Gone; theHolder.LastError.Text = item.LastError; }
            }
            if (theHolder.Progress != null)
            {
                theHolder.Progress.Visibility = (item.IsDownloading || item.Unzipping) ? ViewStates.Visible : ViewStates.Gone;
                // Unzipping takes precedence over downloading. The value is a percentage: for
                // example, 250 bytes unzipped of a Size of 1000 gives 100*250/1000 = 25.
                if (item.Unzipping)
                    theHolder.Progress.Progress = (int)(100 * (item.BytesUnzipped) / item.Size);
                else if (item.IsDownloading)
                    theHolder.Progress.Progress = (int)(100 * (item.BytesReceived) / item.BytesToDownload);
            }
            if (theHolder.SizeProgress != null)
            {
                theHolder.SizeProgress.Visibility = (item.IsDownloading || item.Unzipping) ? ViewStates.Visible : ViewStates.Gone;
                // Uses the same precedence as the bar above, so the text and the bar describe the
                // same phase.
                if (item.Unzipping)
                    theHolder.SizeProgress.Text = item.BytesUnzippingProgress;
                else if (item.IsDownloading)
                    theHolder.SizeProgress.Text = item.BytesReceivingProgress;
            }
            theHolder.ViewModel = item;
        }
        /// <summary>
        /// The plain bind passes null payloads, so it always performs a full update.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            OnBindViewHolder(holder, position, null);
        }

        /// <summary>
        /// The item behind the sender's holder is updated before subscribers are notified, so they
        /// observe the new active state.
        /// </summary>
        void OnActivation(object sender, RoadNetworkFileActivationEventArgs e)
        {
            (sender as RoadNetworkFileViewHolder).ViewModel.SetActiveState(e.IsChecked);

            RaiseItemActivationEvent(e);
        }
        void OnClick(object sender, Guid id)
        {
            RaiseItemClickEvent(id);
        }

        void OnUpdate(object sender, Guid id)
        {
            RaiseItemUpdateEvent(id);
        }

        void OnContextMenuClick(object sender, RoadNetworkFileContextMenuEventArgs e)
        {
            RaiseItemContextMenuEvent(e.Id, e.View);
        }

        public event EventHandler<RoadNetworkFileActivationEventArgs> ItemActivation;
        void RaiseItemActivationEvent(RoadNetworkFileActivationEventArgs e)
        {
            var handler = ItemActivation;
            // The delegate is copied to a local before the null check, so a concurrent unsubscribe
            // cannot null it between check and call. Each subscriber is invoked in turn with this
            // adapter as sender.
            if (handler != null) foreach (var h in handler.GetInvocationList()) (h as EventHandler<RoadNetworkFileActivationEventArgs>)(this, e);
        }

        public event EventHandler<Guid> ItemClick;
        void RaiseItemClickEvent(Guid id)
        {
            var handler = ItemClick;
            if (handler != null) foreach (var h in handler.GetInvocationList()) (h as EventHandler<Guid>)(this, id);
        }

        public event EventHandler<Guid> ItemUpdate;
        void RaiseItemUpdateEvent(Guid id)
        {
            var handler = ItemUpdate;
            if (handler != null) foreach (var h in handler.GetInvocationList()) (h as EventHandler<Guid>)(this, id);
        }

        public event EventHandler<RoadNetworkFileContextMenuEventArgs> ItemContextMenu;
        void RaiseItemContextMenuEvent(Guid id, View view)
        {
            var handler = ItemContextMenu;
            // Packs the holder's item id and the view it reported, so subscribers can anchor a
            // menu on that view.
            var e = new RoadNetworkFileContextMenuEventArgs() { Id = id, View = view };
            if (handler != null) foreach (var h in handler.GetInvocationList()) (h as EventHandler<RoadNetworkFileContextMenuEventArgs>)(this, e);
        }
    }
}
