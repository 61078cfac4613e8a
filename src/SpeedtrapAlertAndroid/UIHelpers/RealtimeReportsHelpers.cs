/*
 * These types support a picker for the POI type to report. POIToReport pairs an icon with a type,
 * POIsToReportListAdapter shows the icons in a RecyclerView and keeps one position marked as
 * selected, and RealtimeReportPostEventArgs carries the fields of a report. Each holder learns its
 * row index when bound and passes clicks back to the adapter, which clears the previous
 * selection's view, records the new one and raises SelectionChanged.
 */
using System;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BraveRia.SpeedtrapAlert;
using BraveRia.SpeedtrapAlert.POI;

namespace SpeedtrapAlertAndroid.UIHelpers
{
    public class POIToReport
    {
        public Bitmap Icon { get; set; }
        public POIType POIType { get; set; }

        public POIToReport(Bitmap icon, POIType poiType)
        {
            Icon = icon;
            POIType = poiType;
        }
    }

    public class RealtimeReportPostEventArgs
    {
        public int POITypeCode { get; set; }
        public int DirectionType { get; set; }
        public bool Auto { get; set; }
        public AleLocation Location { get; set; }
        public double SpeedLimit { get; set; }
    }

    internal class POIToReportViewHolder : RecyclerView.ViewHolder
    {
        public event EventHandler<int> Click;
        public ImageView Icon { get; set; }
        public View Container { get; set; }

        /// <summary>
        /// The index stays at -1 until the adapter binds the holder, and clicks on an unbound
        /// holder are ignored.
        /// </summary>
        public int Index { get; set; }

        public POIToReportViewHolder(View itemView) : base(itemView)
        {
            Container = itemView;
            Icon = itemView.FindViewById<ImageView>(Resource.Id.item_icon);
            Index = -1;
            itemView.Click += ItemView_Click;
        }

        private void ItemView_Click(object sender, EventArgs e)
        {
            if (Index >= 0)
            {
                (sender as View).Selected = true;
                RaiseClickEvent(Index);
            }
        }

        private void RaiseClickEvent(int index)
        {
            if (Click != null)
                foreach (var item in Click.GetInvocationList())
                    (item as EventHandler<int>)(this, index);
        }
    }

    public class POIsToReportListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// This is the view currently shown as selected, kept so the next click can clear it
        /// without a rebind.
        /// </summary>
        protected View SelectedContainer;

        public event EventHandler<int> SelectionChanged;

        public POIToReport[] Items { get; set; }
        /// <summary>
        /// This is the position of the chosen item. It starts at 0, the int default, so the first
        /// item counts as selected until changed.
        /// </summary>
        public int Selected { get; set; }

        /// <summary>
        /// Items must be assigned before the RecyclerView asks for a count, because a null array
        /// throws here.
        /// </summary>
        public override int ItemCount => Items.Length;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new POIToReportViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.poi_to_report_item, parent, false));
            holder.Click += OnClick;
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as POIToReportViewHolder;
            var item = Items[position];

            viewHolder.Icon.SetImageBitmap(item.Icon);
            viewHolder.Index = position;

            // SelectionChanged is raised each time the selected position is bound, not only when
            // the choice changes.
            bool isSelected = position == Selected;
            viewHolder.Container.Selected = isSelected;
            if (isSelected)
            {
                SelectedContainer = viewHolder.Container;
                RaiseSelectionChangedEvent(position);
            }
        }

        private void OnClick(object sender, int index)
        {
            // Example: Selected is 0 and index 2 is tapped. The row-0 container is deselected,
            // Selected becomes 2, that holder's container is remembered and listeners get 2.
            // Tapping 2 again changes nothing.
            if (index != Selected)
            {
                if (SelectedContainer != null)
                    SelectedContainer.Selected = false;
                Selected = index;
                SelectedContainer = (sender as POIToReportViewHolder).Container;
                RaiseSelectionChangedEvent(index);
            }
        }

        private void RaiseSelectionChangedEvent(int index)
        {
            if (SelectionChanged != null)
                foreach (var item in SelectionChanged.GetInvocationList())
                    (item as EventHandler<int>)(this, index);
        }
    }
}
