/*
 * An EditText that clears its own focus when the Back key is released, a key it sees before the
 * input method handles it.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SpeedtrapAlertAndroid.CustomViews
{
    public class EditTextPlus : EditText
    {
        public EditTextPlus(Context context) : base(context)
        {
        }

        public EditTextPlus(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EditTextPlus(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public override bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Only the key release clears focus. The event still goes to the base handler, so the
            // usual Back handling continues.
            if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up)
            {
                ClearFocus();
            }
            return base.OnKeyPreIme(keyCode, e);
        }
    }
}
