/*
 * Pairs a setting's stored value string with its label; both can be changed after construction.
 */
using Android.Content;
using Android.Media;

namespace SpeedtrapAlertAndroid.Settings
{
    public class ValueLabelPair
    {
        public string Value { get; set; }
        public string Label { get; set; }
        public ValueLabelPair(string val, string label)
        {
            Value = val;
            Label = label;
        }
    }
}
