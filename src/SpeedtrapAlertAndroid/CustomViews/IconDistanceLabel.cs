/*
 * Lays out an icon image followed by a distance text inside a LinearLayout. Every constructor
 * builds both child views in code through CreateElements. The text size and color come from the
 * IconDistanceLabel styled attributes when present, and the text's left margin scales with that
 * size. Each child is hidden with Gone when it has nothing to show and made visible again when
 * content arrives. Free detaches and disposes both children and then the layout itself.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Android.Text;
using Android.Util;
using Android.Text.Style;

namespace SpeedtrapAlertAndroid.CustomViews
{
    public class IconDistanceLabel : LinearLayout
    {
        protected const int DISTANCE_INDENT = 4;

        protected Bitmap _Bitmap = null;
        protected Color _Color;
        protected ImageView _Icon = null;
        protected TextView _Distance = null;

        /// <summary>
        /// A null value hides the icon and drops the bitmap. A new non-null bitmap is set and made
        /// visible, while setting the same bitmap again does nothing. Before the child views exist,
        /// the setter has no effect.
        /// </summary>
        public Bitmap Icon
        {
            get { return _Bitmap; }
            set
            {
                if (_Icon != null)
                {
                    if (value != null)
                    {
                        if (_Bitmap != value)
                        {
                            _Bitmap = value;
                            _Icon.SetImageBitmap(_Bitmap);
                            if (_Icon.Visibility == ViewStates.Gone)
                                _Icon.Visibility = ViewStates.Visible;
                        }
                    }
                    else
                    {
                        _Bitmap = null;
                        _Icon.Visibility = ViewStates.Gone;
                    }
                }
            }
        }

        public Color TextColor
        {
            get { return _Color; }
            set
            {
                // The color is applied to the text view only when it differs from the cached
                // value.
                if (_Color != value)
                {
                    _Color = value;
                    _Distance.SetTextColor(_Color);
                }
            }
        }

        public string Distance
        {
            // The getter returns null only before the text view exists; the setter always uses a
            // space as the delimiter.
            get { return _Distance?.Text; }
            set { SetDistance(value, ' '); }
        }

        public IconDistanceLabel(Context context) : base(context)
        {
            CreateElements(context, null);
        }

        public IconDistanceLabel(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            CreateElements(context, attrs);
        }

        public IconDistanceLabel(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            CreateElements(context, attrs);
        }

        protected void CreateElements(Context context, IAttributeSet attrs)
        {
            _Icon = new ImageView(context);
            _Distance = new TextView(context);
            _Distance.SetIncludeFontPadding(false);

            float size;
            Color textColor;

            if (attrs != null)
            {
                var ta = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.IconDistanceLabel, 0, 0);
                try
                {
                    if (ta.HasValue(0))
                    {
                        size = ta.GetDimension(0, 18);
                        _Distance.SetTextSize(ComplexUnitType.Px, size);
                    }
                    else
                        size = _Distance.TextSize;
                    if (ta.HasValue(1))
                        textColor = ta.GetColor(1, (int)Color.White);
                    else
                        textColor = Color.White;

                }
                catch (Exception)
                {
                    size = _Distance.TextSize;
                    textColor = Color.White;
                }
                finally
                {
                    ta.Recycle();
                }
            }
            else
            {
                size = _Distance.TextSize;
                textColor = Color.White;
            }

            var metrics = new DisplayMetrics();
            Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);

            _Color = textColor;
            _Distance.SetTextColor(textColor);
            // The margin is a quarter of the text size; for example, 48 px text gives a 12 px gap
            // between the icon and the text.
            int indent = (int)(size / DISTANCE_INDENT);

            var dlp = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            dlp.SetMargins(indent, 0, 0, 0);
            _Distance.LayoutParameters = dlp;
            AddView(_Icon);
            AddView(_Distance);
        }

        public void SetDistance(string distance, char delimiter)
        {
            if (_Distance != null)
            {
                // A blank or null string clears the text and hides it. Otherwise the same suffix
                // rule applies as in DistanceLabel; for example, "850 m" with ' ' shrinks " m" to
                // 40%.
                if (!string.IsNullOrWhiteSpace(distance))
                {
                    int pos = distance.LastIndexOf(delimiter);
                    if (pos > 0 && pos + 1 < distance.Length)
                    {
                        SpannableString ss = new SpannableString(distance);
                        ss.SetSpan(new RelativeSizeSpan(0.4f), pos, distance.Length, 0);
                        _Distance.TextFormatted = ss;
                    }
                    else
                        _Distance.Text = distance;

                    if (_Distance.Visibility == ViewStates.Gone)
                        _Distance.Visibility = ViewStates.Visible;
                }
                else
                {
                    _Distance.Text = null;
                    _Distance.Visibility = ViewStates.Gone;
                }
            }
        }

        public void Free()
        {
            // Children are detached before they are disposed. After this call the object must not
            // be used.
            this.DetachAllViewsFromParent();
            _Icon.Dispose();
            _Distance.Dispose();
            base.Dispose();
        }
    }
}
