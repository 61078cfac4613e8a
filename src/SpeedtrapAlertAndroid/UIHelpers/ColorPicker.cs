/*
 * Shows a dialog with a grid of colour swatches and reports the one the user taps. A tap on a
 * swatch reaches its view holder, which raises its index; the adapter forwards that index as
 * ColorClick. The picker then dismisses the dialog, drops its handler and calls the caller's
 * callback with the colour value at that index. The adapter's Selected index marks the colour
 * passed in as current.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using Color = Android.Graphics.Color;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace SpeedtrapAlertAndroid.UIHelpers
{
    internal class ColorItemViewHolder : RecyclerView.ViewHolder
    {
        public event EventHandler<int> Click;

        public FrameLayout ColorItem { get; set; }
        public View Container { get; set; }
        public int Index { get; set; }

        public ColorItemViewHolder(View itemView) : base(itemView)
        {
            Container = itemView;

            ColorItem = itemView.FindViewById<FrameLayout>(Resource.Id.ColorItemButton);

            // Stays -1 until OnBindViewHolder assigns a position, so taps on an unbound holder are
            // ignored.
            Index = -1;

            itemView.Click += ItemView_Click;
        }

        protected void ItemView_Click(object sender, EventArgs e) 
        {
            // Swatches disabled during binding (colour 0) raise nothing.
            if (Index >= 0 && ColorItem.Enabled)
            {
                // Marks the tapped swatch at once; the adapter's Selected index is not changed
                // here.
                ColorItem.Selected = true;
                RaiseClickEvent(Index);
            }
        }

        protected void RaiseClickEvent(int index) { Click?.Invoke(this, index); }
    }

    public class ColorsListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ColorClick;

        /// <summary>
        /// -1 highlights no swatch.
        /// </summary>
        public int Selected {  get; set; } = -1;
        IList<uint> ViewModel;

        public override int ItemCount => ViewModel.Count;

        public ColorsListAdapter(IList<uint> viewModel) { ViewModel = viewModel; }


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_color, parent, false);

            ColorItemViewHolder vh = new ColorItemViewHolder(v);
            vh.Click += OnClick;

            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ColorItemViewHolder vh = holder as ColorItemViewHolder;
            uint color = ViewModel[position];

            vh.Index = position;
            // The stored value is ARGB; the cast keeps its 32 bits, so 0xFFFF0000 becomes a
            // negative int that still means opaque red.
            vh.ColorItem.SetBackgroundColor(new Color((int)color));
            // Zero is a palette's transparent filler: it shows nothing and cannot be picked.
            vh.ColorItem.Enabled = color != 0;
            vh.ColorItem.Selected = position == Selected;
        }

        private void OnClick(object sender, int index)
        {
            RaiseClickEvent(index);
        }

        private void RaiseClickEvent(int index)
        {
            ColorClick?.Invoke(this, index);
        }
    }

    public class ColorPicker
    {
        protected Context _Context;
        protected RecyclerView _ColorsRecycler;
        protected ColorsListAdapter _Adapter;
        protected AlertDialog _Dialog;
        protected EventHandler<uint> OnColorClick;
        public IList<uint> Colors { get; set; }

        public ColorPicker(IList<uint> colors, uint color, Context context, int resId, int listId, string title, string closeButtonText, EventHandler<uint> onColorClick)
        {
            // A null or empty list throws before any view is built.
            if (colors == null || colors.Count == 0)
                throw new ArgumentException();

            Colors = colors;
            OnColorClick = onColorClick;

            _Context = context;

            View DialogView = LayoutInflater.From(context).Inflate(resId, null);
            AlertDialog.Builder ColorsDlg = new AlertDialog.Builder(context)
                                                           .SetTitle(title)
                                                           .SetView(DialogView)
                                                           .SetNegativeButton(closeButtonText, delegate { });

            _ColorsRecycler = DialogView.FindViewById<RecyclerView>(listId);
            // With horizontal orientation a span count of 9 means nine rows, and further swatches
            // add columns that scroll sideways.
            _ColorsRecycler.SetLayoutManager(new GridLayoutManager(DialogView.Context, 9, GridLayoutManager.Horizontal, false));

            // IndexOf returns -1 when the current colour is not in the list, which leaves no
            // swatch highlighted; a colour listed twice highlights only its first position.
            _Adapter = new ColorsListAdapter(colors) { Selected = colors.IndexOf(color) };
            _Adapter.ColorClick += OnClick;
            _ColorsRecycler.SetAdapter(_Adapter);

            _Dialog = ColorsDlg.Create();
        }

        public void Show()
        {
            _Dialog?.Show();
        }

        private void OnClick(object sender, int e)
        {
            _Dialog.Dismiss();
            // With the handler removed, later taps on this adapter no longer reach the callback,
            // so it fires at most once per picker.
            _Adapter.ColorClick -= OnClick;
            // Passes the colour value, not its index, to the caller.
            OnColorClick?.Invoke(this, Colors[e]);
        }
    }
}
