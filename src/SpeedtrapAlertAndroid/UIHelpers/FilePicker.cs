/*
 * Opens the system document picker for one MIME type, and later reads back the chosen document's
 * display name and URI string. The request code passed in goes to StartActivityForResult, so the
 * caller's result handler sees it again; FILE_NEW and FILE_UPDATE are two such codes.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.Provider;

namespace SpeedtrapAlertAndroid.UIHelpers
{
    public static class FilePicker
    {
        public const int FILE_NEW = 42;
        public const int FILE_UPDATE = 43;

        public static void PerformFileSearch(int code, string mimeType, Activity activity)
        {
            Intent intent = new Intent(Intent.ActionOpenDocument);

            // Filter to only show results that can be "opened", such as a
            // file (as opposed to a list of contacts or timezones)
            intent.AddCategory(Intent.CategoryOpenable);

            intent.SetType(mimeType);

            activity.StartActivityForResult(intent, code);
        }

        /// <summary>
        /// Returns both values null when there is no cursor or no row; the URI string is filled
        /// only once a display name is found.
        /// </summary>
        public static (string DisplayedName, string DataString) GetFileProperties(Intent data, Context context)
        {
            string displayedName = null;
            string dataString = null;

            var uri = data.Data;

            using (ICursor cursor = context.ContentResolver.Query(uri, null, null, null, null, null))
            {
                if (cursor != null && cursor.MoveToFirst())
                {
                    displayedName = cursor.GetString(cursor.GetColumnIndex(OpenableColumns.DisplayName));
                }
            }

            if (displayedName != null)
                dataString = data.DataString;

            return (displayedName, dataString);
        }
    }
}
