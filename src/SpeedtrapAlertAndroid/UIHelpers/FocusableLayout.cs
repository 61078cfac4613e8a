/*
 * Frame layout that handles the Back key itself and raises BackPressed on release instead of
 * passing the key on.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;

namespace SpeedtrapAlertAndroid.UIHelpers
{
    public class FocusableLayout : FrameLayout
    {
        public event EventHandler BackPressed;

        public FocusableLayout(Context context) : base(context) { }

        public override bool DispatchKeyEvent(KeyEvent e)
        {
            if (e.KeyCode == Keycode.Back)
            {
                // Only the first down is tracked and consumed; auto-repeat downs fall through to
                // the base handler.
                if ((e.Action == KeyEventActions.Down) && (e.RepeatCount == 0))
                {
                    KeyDispatcherState.StartTracking(e, this);
                    return true;
                }
                else if (e.Action == KeyEventActions.Up)
                {
                    KeyDispatcherState.HandleUpEvent(e);
                    // Raises the event only for an up that closes a tracked, uncancelled press;
                    // otherwise the base handler gets the key.
                    if (e.IsTracking && !e.IsCanceled)
                    {
                        RaiseBackPressedEvent();
                        return true;
                    }
                }
            }
            return base.DispatchKeyEvent(e);
        }

        protected void RaiseBackPressedEvent() { BackPressed?.Invoke(this, EventArgs.Empty); }
    }
}
