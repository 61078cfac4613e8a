/*
 * Shows a dialog with a grid of icons and reports the key of the one the user taps. A tap reaches
 * the item's view holder, which raises its index; the adapter forwards that index as IconClick.
 * The picker then hides the dialog, drops its handler and calls the caller's callback with that
 * item's Key. The adapter's Selected index marks the icon whose key matches the one passed in.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using SpeedtrapAlertAndroid.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

using Color = Android.Graphics.Color;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace SpeedtrapAlertAndroid.UIHelpers
{
    internal class IconItemViewHolder : RecyclerView.ViewHolder
    {
        public event EventHandler<int> Click;

        public FrameLayout IconFrame { get; private set; }
        public ImageView Icon { get; private set; }
        public View Container { get; set; }
        public int Index { get; set; }

        public IconItemViewHolder(View itemView) : base(itemView)
        {
            Container = itemView;

            IconFrame = itemView.FindViewById<FrameLayout>(Resource.Id.IconItemFrame);
            Icon = itemView.FindViewById<ImageView>(Resource.Id.IconItemImage);

            // Stays -1 until binding assigns a position, so taps on an unbound holder do nothing.
            Index = -1;

            itemView.Click += ItemView_Click;
        }

        protected void ItemView_Click(object sender, EventArgs e) 
        {
            if (Index >= 0)
            {
                (sender as View).Selected = true;
                RaiseClickEvent(Index);
            }
        }

        protected void RaiseClickEvent(int index) { Click?.Invoke(this, index); }
    }

    public class IconsListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> IconClick;

        /// <summary>
        /// -1 highlights no icon.
        /// </summary>
        public int Selected {  get; set; } = -1;
        protected IList<IconListItem> ViewModel;
        /// <summary>
        /// One background colour shared by every icon frame, an ARGB value cast to int when bound.
        /// </summary>
        protected uint IconBackgroundColor;

        public override int ItemCount => ViewModel.Count;

        public IconsListAdapter(IList<IconListItem> viewModel, uint defaultBackground) 
        {
            ViewModel = viewModel;
            IconBackgroundColor = defaultBackground;
        }


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_icon, parent, false);

            IconItemViewHolder vh = new IconItemViewHolder(v);
            vh.Click += OnClick;

            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            IconItemViewHolder vh = holder as IconItemViewHolder;

            vh.Index = position;
            vh.Icon.SetImageBitmap(ViewModel[position].Icon);
            vh.IconFrame.SetBackgroundColor(new Color((int)IconBackgroundColor));
            // Set on every bind, because a recycled holder would otherwise keep a previous item's
            // highlight.
            vh.Container.Selected = position == Selected;
        }

        private void OnClick(object sender, int index)
        {
            RaiseClickEvent(index);
        }

        private void RaiseClickEvent(int index)
        {
            IconClick?.Invoke(this, index);
        }
    }

    public class IconPicker
    {
        protected Context _Context;
        protected RecyclerView _IconsRecycler;
        protected IconsListAdapter _Adapter;
        protected AlertDialog _Dialog;
        protected EventHandler<int> OnIconClick;
        public IList<IconListItem> Icons { get; set; }

        public IconPicker(IList<IconListItem> icons, int iconKey, Context context, int resId, int listId, uint defaultBackground, string title, 
                          string closeButtonText, EventHandler<int> onIconClick)
        {
            // A null or empty list throws before any view is built.
            if (icons == null || icons.Count == 0)
                throw new ArgumentException();

            Icons = icons;
            OnIconClick = onIconClick;

            _Context = context;

            View DialogView = LayoutInflater.From(context).Inflate(resId, null);
            AlertDialog.Builder IconsDlg = new AlertDialog.Builder(context)
                                                          .SetTitle(title)
                                                          .SetView(DialogView)
                                                          .SetNegativeButton(closeButtonText, delegate { });

            _IconsRecycler = DialogView.FindViewById<RecyclerView>(listId);
            // Six columns, scrolling vertically by default.
            _IconsRecycler.SetLayoutManager(new GridLayoutManager(DialogView.Context, 6));

            // Keys are projected in list order, so the found index matches the adapter position; a
            // key not in the list gives -1 and no highlight, and a repeated key highlights only
            // its first item.
            _Adapter = new IconsListAdapter(icons, defaultBackground) { Selected = icons.Select(ic => ic.Key).ToList().FindIndex(key => key == iconKey) };
            _Adapter.IconClick += OnClick;
            _IconsRecycler.SetAdapter(_Adapter);

            _Dialog = IconsDlg.Create();
        }

        public void Show()
        {
            _Dialog?.Show();
        }

        private void OnClick(object sender, int e)
        {
            // The dialog is hidden rather than dismissed, and the handler is removed so later taps
            // no longer reach the callback.
            _Dialog.Hide();
            _Adapter.IconClick -= OnClick;
            // Passes the item's Key, not its position.
            OnIconClick?.Invoke(this, Icons[e].Key);
        }
    }
}
