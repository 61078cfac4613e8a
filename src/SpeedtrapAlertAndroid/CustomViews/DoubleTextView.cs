/*
 * Shows a primary text and, while a secondary text is set, switches between the two by fading the
 * view out and in with one repeating AlphaAnimation. The animation's repeat handler swaps both the
 * text and the text size, and both sizes are applied in pixels. Setting PrimaryText stops the
 * cycle and clears the secondary text, so the secondary text must be set again to resume. Free
 * cancels and disposes the animation before it disposes the view.
 */
using Android.Content;
using Android.Widget;
using Android.Views.Animations;
using Android.Graphics;
using Android.Views;
using Android.Util;

namespace SpeedtrapAlertAndroid.CustomViews
{
    public class DoubleTextView : TextView
    {
        /// <summary>
        /// True while the primary text and size are on screen; the repeat handler flips it at each
        /// swap.
        /// </summary>
        protected bool displayingPrimary = true;

        /// <summary>
        /// Counts animation repeats since the secondary text was last set. Its parity separates the
        /// ends of fade-outs from the ends of fade-ins.
        /// </summary>
        protected int _Counter;
        protected string _PrimaryText;
        protected string _SecondaryText;
        protected float _PrimaryTextSize;
        protected float _SecondaryTextSize;
        protected AlphaAnimation _AlphaAnimation;



        public string PrimaryText
        {
            get { return _PrimaryText; }
            set
            {
                if (_PrimaryText != value)
                {
                    if (_AlphaAnimation != null && _AlphaAnimation.HasStarted)
                        _AlphaAnimation.Cancel();
                    _PrimaryText = value;
                    _SecondaryText = null;
                    SetTextSize(ComplexUnitType.Px, _PrimaryTextSize);
                    Text = _PrimaryText;
                    this.Alpha = 1.0f;
                    displayingPrimary = true;
                }
            }
        }

        public string SecondaryText
        {
            get { return _SecondaryText; }
            set
            {
                if (_SecondaryText != value)
                {
                    _Counter = 0;
                    _SecondaryText = value;
                    if (string.IsNullOrEmpty(value))
                    {
                        if (_AlphaAnimation != null && _AlphaAnimation.HasStarted)
                            _AlphaAnimation.Cancel();
                        Text = _PrimaryText;
                        SetTextSize(ComplexUnitType.Px, _PrimaryTextSize);
                        this.Alpha = 1.0f;
                        displayingPrimary = true;
                    }
                    else
                    {
                        if (_AlphaAnimation == null)
                        {
                            // Fades from opaque to transparent in 500 ms and then plays in reverse
                            // indefinitely, after an initial 1000 ms wait. FillAfter keeps the
                            // last applied alpha once the animation ends.
                            _AlphaAnimation = new AlphaAnimation(1.0f, 0.0f);
                            _AlphaAnimation.Duration = 500;     //in ms - half period
                            _AlphaAnimation.FillAfter = true;
                            _AlphaAnimation.RepeatMode = RepeatMode.Reverse;
                            _AlphaAnimation.RepeatCount = -1;
                            _AlphaAnimation.StartOffset = 1000;
                            _AlphaAnimation.AnimationRepeat += _AlphaAnimation_AnimationRepeat;
                        }
                        else if (_AlphaAnimation.HasStarted)
                            _AlphaAnimation.Cancel();
                        // Starts from the beginning whether the animation was just created or just
                        // cancelled. A changed secondary text therefore restarts the cycle, along
                        // with the reset counter.
                        this.StartAnimation(_AlphaAnimation);
                    }
                }
            }
        }

        public DoubleTextView(Context context) : base(context)
        {
            _PrimaryText = Text;
            // TextSize is in pixels, which is why sizes are always reapplied with the Px unit. The
            // secondary size defaults to the primary one.
            _PrimaryTextSize = TextSize;
            _SecondaryTextSize = _PrimaryTextSize;
        }

        public DoubleTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _PrimaryText = Text;
            _PrimaryTextSize = TextSize;
            _SecondaryTextSize = _PrimaryTextSize;
            if (attrs != null)
            {
                // Index 0 of the DoubleTextView styleable holds the secondary text size. Read
                // failures are ignored, which keeps the primary size, and the typed array is
                // recycled in every case.
                var ta = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.DoubleTextView, 0, 0);
                try
                {
                    if (ta.HasValue(0))
                        _SecondaryTextSize = ta.GetDimension(0, 18);
                }
                catch
                {
                }
                finally
                {
                    ta.Recycle();
                }
            }
        }

        public DoubleTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            _PrimaryText = Text;
            _PrimaryTextSize = TextSize;
            _SecondaryTextSize = _PrimaryTextSize;
            if (attrs != null)
            {
                var ta = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.DoubleTextView, 0, 0);
                try
                {
                    if (ta.HasValue(0))
                        _SecondaryTextSize = ta.GetDimension(0, 18);
                }
                catch
                {
                }
                finally
                {
                    ta.Recycle();
                }
            }
        }

        public void Free()
        {
            if (_AlphaAnimation != null)
            {
                _AlphaAnimation.Cancel();
                _AlphaAnimation.Dispose();
            }
            base.Dispose();
        }

        private void _AlphaAnimation_AnimationRepeat(object sender, Animation.AnimationRepeatEventArgs e)
        {
            // Odd repeats fall at the end of a fade-out, while the view is transparent: the text
            // and size swap, and the offset drops to 0 so the fade-in starts at once. Even repeats
            // end a fade-in, and the 2000 ms offset holds the visible text before the next fade.
            // For example, repeat 1 swaps to the secondary text, repeat 2 holds it, and repeat 3
            // swaps back.
            if ((++_Counter & 1) != 0)
            {
                displayingPrimary = !displayingPrimary;
                if (displayingPrimary)
                {
                    SetTextSize(ComplexUnitType.Px, _PrimaryTextSize);
                    Text = _PrimaryText;
                }
                else
                {
                    SetTextSize(ComplexUnitType.Px, _SecondaryTextSize);
                    Text = _SecondaryText;
                }
                e.Animation.StartOffset = 0;
            }
            else
                e.Animation.StartOffset = 2000;
        }
    }
}
