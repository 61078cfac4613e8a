/*
 * Looks up display text by numeric id, choosing the most specific variant for a region and
 * language. Texts maps each id to an inner dictionary whose keys are "REGION,LANG", "REGION,*" or
 * "*", and GetText tries those three keys in that order. Only one id is defined here, so every
 * region without its own entry falls through to the "*" text.
 */
using System.Collections.Generic;

namespace SpeedtrapAlertAndroid.International
{
    public static class RegionalTexts
    {
        /// <summary>
        /// Key in Texts for the message about an empty POI database list.
        /// </summary>
        public const int CONST_DB_HELLO = 1000;

        /// <summary>
        /// Returns null when the id is unknown or no key matches. Example: GetText(CONST_DB_HELLO,
        /// "GB", "en") misses "GB,en" and returns the "GB,*" text, while region "DE" matches
        /// neither region key and gets the "*" text. No shown entry names a language, so lang only
        /// matters for keys added later.
        /// </summary>
        public static string GetText(int id, string region, string lang)
        {
            string rv; 

            if (Texts.TryGetValue(id, out Dictionary<string, string> langTexts))
            {
                // Exact region and language first, then any language for the region, then the
                // global default.
                if (langTexts.TryGetValue(region + ',' + lang, out rv)) return rv;
                else if (langTexts.TryGetValue(region + ",*", out rv)) return rv;
                else if (langTexts.TryGetValue("*", out rv)) return rv;
                else return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Outer key is the text id and inner key is the region/language pattern used by GetText.
        /// The texts use "\r\n\r\n" between paragraphs.
        /// </summary>
        public static Dictionary<int, Dictionary<string, string>> Texts = new Dictionary<int, Dictionary<string, string>>
        {
            { CONST_DB_HELLO, new Dictionary<string, string>
              {
                    { "GB,*",
                        "Your POI database list is empty. So the app will not alert you for speed cameras.\r\n\r\n" +
                        "You can get speed camera database on PocketGPSWorld.com (subscription) or Poiplaza.com (free).\r\n\r\n" +
                        "Select 'Speedtrap alert' format (PocketGPSWorld), single file with all cameras, download it, and put it to your phone storage or Google Drive. The app can open zip files, it will ask you which file to extract. Supported formats: IGO (preferred), Tomtom OV2, Garmin CSV, GPX, or KML.\r\n\r\n" +
                        "Tap Open button to open database now, or you can do it later in database settings."
                    },
                    { "ES,*",
                        "Your POI database list is empty. So the app will not alert you for speed cameras.\r\n\r\n" +
                        "You can get speed camera database on EsRadar.es (registration required, free).\r\n\r\n" +
                        "Select database for [IGO8 5 categorias + rumbo], download it, and put it to your phone storage or Google Drive. The app can open zip files, it will ask you which file to extract.\r\n\r\n" +
                        "Tap Open button to open database now, or you can do it later in database settings. "
                    },
                    { "BR,*",
                        "Your POI database list is empty. So the app will not alert you for radars.\r\n\r\n" +
                        "Download radar database from maparadar.com (registration required, free). \r\n\r\n" +
                        "Select [IGO8\\Amigo] format, leave all [tipos de pontos] and [Direção] checked, click [Exportar] to download file. Put it to your phone storage or Google Drive.\r\n\r\n" +
                        "Tap Open button to open database now, or you can do it later in database settings."
                    },
                    { "CZ,*",
                        "Your POI database list is empty. So the app will not alert you for radars.\r\n\r\n" +
                        "Download radar database from www.poi.cz (no registration, free). \r\n\r\n" +
                        "Select menu link Radary, select format iGO TXT (CZ, SK), enter captcha, and download will start. Copy downloaded file speedcameras.txt to your phone storage or Google Drive.\r\n\r\n" +
                        "Tap Open button to open database now, or you can do it later in database settings."
                    },
                    { "SK,*",
                        "Your POI database list is empty. So the app will not alert you for radars.\r\n\r\n" +
                        "Download radar database from www.poi.cz (no registration, free). \r\n\r\n" +
                        "Select menu link Radary, select format iGO TXT (CZ, SK), enter captcha, and download will start. Copy downloaded file speedcameras.txt to your phone storage or Google Drive.\r\n\r\n" +
                        "Tap Open button to open database now, or you can do it later in database settings."
                    },
                    { "*",
                        "Your POI database list is empty. So the app will not alert you about speed cameras.\r\n\r\n" +
                        "You can get databases for your region from such resources like SCDB.info, PocketGPSWorld.com (paid), or Poiplaza.com (free). Some free regional databases: esradar.com (Spain), poigps.com (Italy), maparadar.com (Brazil).\r\n\r\n" +
                        "Put database to your phone storage or Google Drive. Tap Open button to open database now, or you can do it later in database settings. \r\n\r\n" +
                        "Supported database formats are: IGO8 (preferred), Garmin CSV, Tomtom OV2, GPX, or KML. The app can open zip files, it will ask you which file to extract." }
              }
            },
        };
    }
}
