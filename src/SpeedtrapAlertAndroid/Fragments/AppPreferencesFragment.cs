/*
 * Shows the app's preference screen and keeps each preference's summary and the app settings in
 * step with the stored values. Summaries are filled once when the screen is created. After that, a
 * shared-preferences listener handles each later change: it updates the settings object, refreshes
 * the summary where one is formatted, and applies the change. The listener is registered only
 * while the fragment is resumed.
 */
using Android.OS;
using Android.Content;

namespace SpeedtrapAlertAndroid.Fragments
{
    public class AppPreferencesFragment : Android.Support.V7.Preferences.PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            SetPreferencesFromResource(Resource.Xml.preferences, rootKey);

            foreach (var entry in PreferenceScreen.SharedPreferences.All)
            {
                Android.Support.V7.Preferences.Preference pref = FindPreference(entry.Key);
                // Only preferences whose resource left the summary empty get a computed one, so a
                // summary already set in the XML is kept.
                if (pref != null && string.IsNullOrEmpty(pref.Summary))
                {
                    pref.Summary = App.Current.FormatDialogValue(entry.Key);
                }
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // Registering here and unregistering in OnPause pairs the two calls, so changes are
            // handled only between resume and pause.
            PreferenceScreen.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
        }

        public override void OnPause()
        {
            base.OnPause();

            PreferenceScreen.SharedPreferences.UnregisterOnSharedPreferenceChangeListener(this);
        }

        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            // Changes to keys with no matching preference on this screen are ignored entirely,
            // including ApplyNewSettings.
            var pref = FindPreference(key);
            if (pref != null)
            {
                // Keys listed in DialogValues have their new string stored and formatted into the
                // summary. Other keys go to UpdateSettingValue and keep their current summary.
                if (App.Current.Settings.DialogValues.ContainsKey(key))
                {
                    pref.Summary = App.Current.Settings.SetDialogValueAndFormat(key, sharedPreferences.GetString(key, null));
                }
                else
                    App.Current.Settings.UpdateSettingValue(key);

                // Apply the changes
                App.Current.ApplyNewSettings(key, pref);
            }
        }
    }
}
