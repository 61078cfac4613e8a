/*
 * Shows a distance string in a TextView and shrinks the unit suffix that follows the last
 * delimiter.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Widget;

namespace SpeedtrapAlertAndroid.CustomViews
{
    public class DistanceLabel : TextView
    {
        public DistanceLabel(Context context) : base(context)
        {
        }

        public DistanceLabel(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public DistanceLabel(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// The suffix is shrunk only if the last delimiter comes after the first character and is
        /// not the final character. The delimiter and everything after it are then drawn at 40%
        /// size; for example, "1.2 km" with ' ' shrinks " km". Blank, null or undelimited strings
        /// are set as plain text.
        /// </summary>
        public void SetDistance(string distance, char delimiter)
        {
            if (!string.IsNullOrWhiteSpace(distance))
            {
                int pos = distance.LastIndexOf(delimiter);
                if (pos > 0 && pos + 1 < distance.Length)
                {
                    SpannableString ss = new SpannableString(distance);
                    ss.SetSpan(new RelativeSizeSpan(0.4f), pos, distance.Length, 0);
                    TextFormatted = ss;
                }
                else
                    Text = distance;
            }
            else
                Text = distance;
        }
    }
}
