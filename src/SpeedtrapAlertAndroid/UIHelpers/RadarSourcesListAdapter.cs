/*
 * Fills a RecyclerView from the Items collection of a RadarSourceManagerViewModel, with one row
 * per radar source, and turns the row holders' activation, click and context-menu events into the
 * adapter's own public events. The caller supplies the handlers for item property changes and
 * collection changes. The adapter only attaches them, so deciding when rows refresh is left to
 * that caller. Each holder is wired once when it is created and then rebound many times, so the
 * activation handler reads the bound item from the holder when the event arrives.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using BraveRia.SpeedtrapAlert.ViewModel;

namespace SpeedtrapAlertAndroid.UIHelpers
{
    public class RadarSourcesListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<RadarSourceActivationEventArgs> RadarSourceActivation;
        public event EventHandler<Guid> RadarSourceClick;
        public event EventHandler<RadarSourceContextMenuEventArgs> RadarSourceContextMenu;

        private RadarSourceManagerViewModel ViewModel = null;
        private PropertyChangedEventHandler ItemChanged;
        private NotifyCollectionChangedEventHandler ListChanged;

        public Typeface AlertIconFont { get; set; }
        /// <summary>
        /// The count is read live from the view model's collection, so it reflects adds and removes
        /// as soon as they happen.
        /// </summary>
        public override int ItemCount => ViewModel.Items.Count;

        public RadarSourcesListAdapter(RadarSourceManagerViewModel viewModel, PropertyChangedEventHandler itemChanged, NotifyCollectionChangedEventHandler listChanged)
        {
            ItemChanged = itemChanged;
            ListChanged = listChanged;
            ViewModel = viewModel;

            // Only items present at construction get ItemChanged here; items added later are not
            // subscribed by this loop.
            foreach (var item in viewModel.Items)
                item.PropertyChanged += ItemChanged;

            ViewModel.Items.CollectionChanged += ListChanged; 
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new RadarSourceViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.radar_source_content, parent, false));
            // The font is applied only when a holder is created, so setting AlertIconFont after
            // rows exist does not restyle them.
            holder.UpdateFail.SetTypeface(AlertIconFont, TypefaceStyle.Normal);
            holder.Activation += OnActivation;
            holder.Click += OnClick;
            holder.ContextMenuClick += OnContextMenuClick;
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as RadarSourceViewHolder;
            var source = ViewModel.Items[position];

            // The holder has no bound item while its views are rewritten and gets the new item
            // only at the end. Anything that reads the holder's ViewModel during these assignments
            // therefore never sees the previous row's item.
            viewHolder.ViewModel = null;
            viewHolder.IsActiveSwitch.Checked = source.Active;       

            viewHolder.Name.Text = source.Name;

            viewHolder.Description.Text = source.Description;
            // A null or empty description collapses the view (Gone) so it takes no space; Credits
            // below follows the same rule.
            viewHolder.Description.Visibility = string.IsNullOrEmpty(source.Description) ? ViewStates.Gone : ViewStates.Visible;

            viewHolder.Credits.Text = source.Credits;
            viewHolder.Credits.Visibility = string.IsNullOrEmpty(source.Credits) ? ViewStates.Gone : ViewStates.Visible;

            viewHolder.SourceType.Text = source.SourceTypeFormatted;
            viewHolder.LastUpdated.Text = source.LastUpdatedFormatted;
            viewHolder.TotalPI.Text = source.TotalSpeedtraps.ToString();
            viewHolder.ActivePI.Text = source.ActiveSpeedtraps.ToString();

            viewHolder.Progress.Visibility = source.Downloading ? ViewStates.Visible : ViewStates.Gone;

            // Invisible rather than Gone keeps the failure icon's space, so the row layout does
            // not shift when an update fails.
            viewHolder.UpdateFail.Visibility = source.LastUpdateFail ? ViewStates.Visible: ViewStates.Invisible;

            viewHolder.ViewModel = source;
        }

        /// <summary>
        /// The bound item is asked to change its active state before listeners are told, using the
        /// item the holder carries at the moment of the event.
        /// </summary>
        private void OnActivation(object sender, RadarSourceActivationEventArgs e)
        {
            (sender as RadarSourceViewHolder).ViewModel.SetActiveState(e.IsChecked);
            RaiseRadarSourceActivationEvent(e);
        }

        private void OnClick(object sender, Guid id)
        {
            RaiseRadarSourceClickEvent(id);
        }

        private void OnContextMenuClick(object sender, RadarSourceContextMenuEventArgs e)
        {
            RaiseRadarSourceContextMenuEvent(e.Id, e.View);
        }

        /// <summary>
        /// Each subscriber is called in turn with the adapter, not the holder, as sender.
        /// </summary>
        private void RaiseRadarSourceActivationEvent(RadarSourceActivationEventArgs e)
        {
            if (RadarSourceActivation != null)
                foreach (var item in RadarSourceActivation.GetInvocationList())
                    (item as EventHandler<RadarSourceActivationEventArgs>)(this, e);
        }

        private void RaiseRadarSourceClickEvent(Guid id)
        {
            if (RadarSourceClick != null)
                foreach (var item in RadarSourceClick.GetInvocationList())
                    (item as EventHandler<Guid>)(this, id);
        }

        private void RaiseRadarSourceContextMenuEvent(Guid id, View view)
        {
            // The holder's Id and View are copied into fresh args so subscribers get the adapter
            // as sender with the same values.
            var e = new RadarSourceContextMenuEventArgs() { Id = id, View = view };

            if (RadarSourceContextMenu != null)
                foreach (var item in RadarSourceContextMenu.GetInvocationList())
                    (item as EventHandler<RadarSourceContextMenuEventArgs>)(this, e);
        }
    }
}
