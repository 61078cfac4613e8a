/*
 * Draws a horizontal row of equal bars that fills in proportion to a progress value between 0 and
 * 1. Lit bars are drawn at full opacity and the rest at alpha 64 in the same color. Each setter
 * clamps its value where needed and calls Invalidate only when the value changes. OnDraw then
 * recomputes the whole layout from the current Width, Height, bar count and direction.
 * BarsCountFromMetricDistance gives a bar count derived from a distance, in the same range that
 * BarsCount accepts.
 */
using System;
using Android.Runtime;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Util;
using Java.Interop;

namespace SpeedtrapAlertAndroid.CustomViews
{
    public class BarIndicator : View
    {
        protected Color _Forecolor = Color.White;
        protected int _BarsCount = 10;
        /// <summary>
        /// -1 marks that the display density has not been read yet; OnDraw fills it on its first
        /// pass and keeps it after that.
        /// </summary>
        protected float _PixelDensity = -1;
        protected float _Progress;
        protected bool _Inversed;

        public float Progress
        {
            get { return _Progress; }
            set
            {
                if (value != _Progress)
                {
                    _Progress = value;
                    // The value is clamped after it is stored, so anything outside 0..1 ends up as
                    // 0 or 1; for example, 1.3 lights every bar.
                    if (_Progress > 1.0f)
                        _Progress = 1.0f;
                    else if (_Progress < 0.0f)
                        _Progress = 0.0f;
                    Invalidate();
                }
            }
        }

        public Color Forecolor
        {
            get { return _Forecolor; }
            set
            {
                if (value != _Forecolor)
                {
                    _Forecolor = value;
                    Invalidate();
                }
            }
        }

        public int BarsCount
        {
            get { return _BarsCount; }
            set
            {
                if (value != _BarsCount)
                {
                    _BarsCount = value;
                    // Kept between 4 and 20, the same range BarsCountFromMetricDistance returns;
                    // for example, 25 becomes 20 and 2 becomes 4.
                    if (_BarsCount < 4)
                        _BarsCount = 4;
                    else if (_BarsCount > 20)
                        _BarsCount = 20;
                    Invalidate();
                }
            }
        }

        public bool Inversed
        {
            get { return _Inversed; }
            set
            {
                if (value != _Inversed)
                {
                    _Inversed = value;
                    Invalidate();
                }
            }
        }

        public BarIndicator(Context context) : base(context)
        {
        }

        public BarIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public BarIndicator(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Chooses the count by thresholds: 300 gives 4, 750 gives 6, 1500 gives 10, and 2000 or
        /// more gives 20.
        /// </summary>
        public static int BarsCountFromMetricDistance(double distance)
        {
            if (distance < 500.0)
                return 4;
            if (distance < 1000.0)
                return 6;
            if (distance < 2000.0)
                return 10;
            return 20;
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (_PixelDensity < 0)
            {
                var metrics = new DisplayMetrics();
                Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
                _PixelDensity = metrics.Density;
            }

            // The gap between bars is a third of the height when there are more than 10
            // bars, otherwise half. For example, 10 bars in 300x40 gives a 20 gap and (300-180)/10
            // = 12 wide bars.
            float gap = _BarsCount > 10 ? Height / 3.0f : Height / 2.0f;
            float barWidth = (Width - (_BarsCount - 1) * gap) / _BarsCount;
            float xstep = barWidth + gap;

            // Progress becomes a whole percent minus one, so 0, and anything under 0.01, lights no
            // bar, while any percent from 1 upward lights at least one. With 10 bars, 0.5 gives
            // 49*10/100+1 = 5 and 1.0 gives 99*10/100+1 = 10.
            int bcount = (int)(_Progress * 100.0f) - 1;
            int bars = bcount < 0 ? 0 : bcount * _BarsCount / 100 + 1;

            // Inversed draws the dim bars first, so the lit ones are right-aligned. The one
            // rectangle advances by bar width plus gap after each bar, across both loops.
            if (_Inversed)
            {
                var bkgpaint = new Paint() { AntiAlias = true, Color = _Forecolor, Alpha = 64 };
                bkgpaint.SetStyle(Paint.Style.Fill);
                RectF brect = new RectF() { Left = 0, Top = 0, Bottom = Height, Right = barWidth };

                for (int i = bars; i < _BarsCount; i++)
                {
                    canvas.DrawRect(brect, bkgpaint);
                    brect.Left += xstep;
                    brect.Right += xstep;
                }

                bkgpaint.Alpha = 255;
                for (int i = 0; i < bars; i++)
                {
                    canvas.DrawRect(brect, bkgpaint);
                    brect.Left += xstep;
                    brect.Right += xstep;
                }
            }
            else
            {
                var bkgpaint = new Paint() { AntiAlias = true, Color = _Forecolor };
                bkgpaint.SetStyle(Paint.Style.Fill);
                RectF brect = new RectF() { Left = 0, Top = 0, Bottom = Height, Right = barWidth };

                for (int i = 0; i < bars; i++)
                {
                    canvas.DrawRect(brect, bkgpaint);
                    brect.Left += xstep;
                    brect.Right += xstep;
                }

                bkgpaint.Alpha = 64;
                for (int i = bars; i < _BarsCount; i++)
                {
                    canvas.DrawRect(brect, bkgpaint);
                    brect.Left += xstep;
                    brect.Right += xstep;
                }
            }
        }
    }
}
