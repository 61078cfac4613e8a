using Android.Graphics;

namespace SpeedtrapAlertAndroid.UIHelpers
{
    /// <summary>
    /// One icon of the icon picker: its key (the icon index) and its pictogram.
    /// </summary>
    public class IconListItem
    {
        public int Key { get; set; }
        public Bitmap Icon { get; set; }
    }
}
