/*
 * Keeps the app's list of alerts and its table of POI types keyed by numeric code. It loads both
 * from two XML files in isolated storage, or builds region-specific defaults and writes them when
 * a file is absent. RegionSystem must be set, and POI types loaded, before alerts are loaded,
 * because default alerts index POITypes and stored alerts are read with RegionSystem.Units.
 * Several migration methods rewrite the stored files directly and leave the in-memory lists alone.
 * AssignRadarTypes then joins each speedtrap's type code to the alert listing it and to its POI
 * type to set status, map visibility and violations. Saves and changes to Alerts serialize on one
 * lock; loads and lookups don't take it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using BraveRia.AleLexer;
using BraveRia.AleLexer.AleAlgebra;
using BraveRia.AleLexer.AleParser;
using BraveRia.AleLexer.AleParser.AleExpressions;
using BraveRia.SpeedtrapAlert.POI;
using BraveRia.SpeedtrapAlert.Speedtraps;

namespace BraveRia.SpeedtrapAlert.Alerts
{
    // Alerts + POITypes
    public class AlertsManager
    {
        /// <summary>
        /// Order matters: AddAlert keeps entries grouped by priority. When two alerts share a code,
        /// AlertIsDisabled and AssignRealtimeMobileType use the first match, while AssignRadarTypes
        /// lets the later alert win.
        /// </summary>
        public List<Alert> Alerts { get; set; }
        /// <summary>
        /// Keyed by POIType.Code. LoadPOITypes builds it with ToDictionary, so a stored file
        /// holding the same code twice makes the load fail and leaves this null.
        /// </summary>
        public Dictionary<int, POIType> POITypes { get; set; }
        /// <summary>
        /// Supplies Region, Language and Units. LoadPOITypes, LoadAlertsList and
        /// CreateDefaultAlerts dereference it, so it must be assigned before any of them runs.
        /// </summary>
        public IRegionSystem RegionSystem { get; set; }

        public AleExpressionParser Parser { get; protected set; }
        public int ActiveSpeedtraps { get; protected set; }

        /// <summary>
        /// Both files live in the application's isolated store and hold a Contents root with one
        /// child element per entry, written in list order.
        /// </summary>
        public const string POITYPES_FILENAME = "poi-types.xml";
        public const string ALERTSLIST_FILENAME = "alerts-list.xml";

        /// <summary>
        /// Guards the save methods and the methods that change Alerts in place (AddAlert,
        /// RemoveAlert, ApplyPopupWindow and the replacing save). The load methods and read queries
        /// run without it.
        /// </summary>
        protected object _LockObject = new object();

        /// <summary>
        /// Only the expression parser is set up here. Alerts, POITypes and RegionSystem start null
        /// and must be assigned or loaded before the queries below dereference them.
        /// </summary>
        public AlertsManager()
        {
            Parser = new AleExpressionParser();
            Parser.InitOperations(1, true, true);
            Parser.Options = 6u;
            Parser.ArrayBrackets = "";
            Parser.InitListBrackets = "";
        }

        #region alerts

        // is in this set
        public bool AlertIsDisabled(int poiCode)
        {
            // Finds the first alert that applies to the code. A code with no alert counts as not
            // disabled, so this returns true only when a matching alert exists and is inactive.
            var alert = Alerts.FirstOrDefault(a => a.AppliedToCode(poiCode));
            return alert != null && alert.Active == false;
        }

        // default type has this
        public bool POITypeIsDisabled(int poiCode)
        {
            POIType poiType;
            // Returns false for a missing code or a null entry, and otherwise reflects only the
            // type's Disabled flag.
            return (POITypes.TryGetValue(poiCode, out poiType) && poiType != null && poiType.Disabled);

        }

        #region Load/save Alerts and POITypes

        /// <summary>
        /// Reads the whole stream as text before parsing. Disposing the reader also closes the
        /// stream passed in, so the caller's own Close in its finally block finds it already
        /// closed.
        /// </summary>
        protected List<POIType> LoadPOITypesList(IsolatedStorageFileStream stream)
        {
            string xml;
            XElement xe;
            List<POIType> poiTypes;

            using (StreamReader reader = new StreamReader(stream))
            {
                xml = reader.ReadToEnd();
            }

            xe = XDocument.Parse(xml).Root;

            // XDocument.Parse already throws XmlException on malformed or empty text. This check
            // adds the same exception for a missing root or a root not named Contents, compared
            // without regard to case.
            if (xe == null || string.Compare(xe.Name.LocalName, @"Contents", StringComparison.OrdinalIgnoreCase) != 0)
                throw new XmlException();

            poiTypes = new List<POIType>();
            XNode node = xe.FirstNode;

            while (node != null)
            {
                // Only element children become POI types, and text, comments and other nodes are
                // skipped. The cursor moves on before construction, and xe is reused as the
                // current child from here on.
                if (node.NodeType == XmlNodeType.Element && (xe = node as XElement) != null)
                {
                    node = node.NextNode;
                    var p = new POIType(xe);
                    if (p != null)
                        poiTypes.Add(p);
                }
                else
                    node = node.NextNode;
            }

            return poiTypes;
        }

        /// <summary>
        /// Builds the document by concatenation, so each ToXml result is inserted verbatim and must
        /// be one well-formed element for LoadPOITypesList to read it back. The 1024 characters per
        /// entry is only a starting capacity.
        /// </summary>
        protected void SavePOITypesList(IList<POIType> poiTypes, IsolatedStorageFileStream stream)
        {
            // An empty list yields just an empty Contents element, which LoadPOITypesList reads
            // back as an empty list.
            StringBuilder sb = new StringBuilder(1024 * poiTypes.Count);

            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Contents>\r\n");

            foreach (var p in poiTypes)
            {
                sb.Append(p.ToXml()).Append("\r\n");
            }

            sb.Append("</Contents>");

            // Disposing the writer flushes the text and closes the stream, so the file is complete
            // only once this block ends.
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(sb.ToString());
            }
        }

        /// <summary>
        /// Mirrors LoadPOITypesList, except that each element is turned into an Alert with the
        /// current RegionSystem.Units. A null RegionSystem throws here, and the public loader and
        /// migrations catch that.
        /// </summary>
        protected List<Alert> LoadAlertsList(IsolatedStorageFileStream stream)
        {
            string xml;
            XElement xe;
            List<Alert> list;

            using (StreamReader reader = new StreamReader(stream))
            {
                xml = reader.ReadToEnd();
            }

            xe = XDocument.Parse(xml).Root;

            if (xe == null || string.Compare(xe.Name.LocalName, @"Contents", StringComparison.OrdinalIgnoreCase) != 0)
                throw new XmlException();

            list = new List<Alert>();

            XNode node = xe.FirstNode;

            while (node != null)
            {
                if (node.NodeType == XmlNodeType.Element && (xe = node as XElement) != null)
                {
                    node = node.NextNode;
                    var p = new Alert(xe, this.RegionSystem.Units);
                    if (p != null)
                        list.Add(p);
                }
                else
                    node = node.NextNode;
            }

            return list;
        }

        /// <summary>
        /// Same layout as SavePOITypesList, with each alert's ToXml output placed under Contents
        /// and the list order kept in the file.
        /// </summary>
        protected void SaveAlertsList(IList<Alert> alerts, IsolatedStorageFileStream stream)
        {
            StringBuilder sb = new StringBuilder(1024 * alerts.Count);

            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Contents>\r\n");

            foreach (var alert in alerts)
            {
                sb.Append(alert.ToXml()).Append("\r\n");
            }

            sb.Append("</Contents>");

            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(sb.ToString());
            }
        }

        /// <summary>
        /// Picks a hard-coded alert list by region code. Every entry reads poiTypes[code].Name, so
        /// the dictionary must hold each code used here, or a KeyNotFoundException ends the build.
        /// CreateDefaultPOITypes supplies all of them. Entries built from a name alone get their
        /// codes from the Codes initializer, so one alert can cover several type codes. Every
        /// distance and speed figure is chosen by pt_metric.
        /// </summary>
        protected List<Alert> CreateDefaultAlerts(string region, Dictionary<int, POIType> poiTypes)
        {
            bool pt_metric = RegionSystem.Units == UnitsType.Metric;
            UnitsType pt_units = RegionSystem.Units;
            List<Alert> alerts;

            // A null region becomes an empty string, which matches no case and falls to default.
            switch (region ?? "")
            {
                // FR and BE share one list. Their alerts are collected in a local first because a
                // pass over them follows.
                case "FR":
                case "BE":
                    alerts = new List<Alert>() {
                    new Alert(poiTypes[1].Name, pt_units) { Codes = new int[] { 1, 100030}, BeeperDistance = pt_metric ? 400 : 402.336, IconIndex = POIType.POITypeDefaultIcon(1, region), ColorArgb = POIType.POITypeDefaultColor(1) },
                    new Alert(poiTypes[4].Name, pt_units) { Codes = new int[] {4, 100010, 100011 }, ContWarningDistance = pt_metric ? 200 : 201.168, BeeperDistance = pt_metric ? 400 : 402.336, IconIndex = POIType.POITypeDefaultIcon(4, region), ColorArgb = POIType.POITypeDefaultColor(4)},
                    new Alert(100040, poiTypes[100040].Name, pt_units) { BeeperDistance = pt_metric ? 400 : 440, ColorArgb = 0xD0B71C1C, IconIndex = POIType.POITypeDefaultIcon(100040, region) },
                    new Alert(2, poiTypes[2].Name, pt_units) { BeeperDistance = pt_metric ? 400 : 402.336 },
                    new Alert(100020, poiTypes[100020].Name, pt_units) { VoiceAlert = VoiceAlertType.NameAndLimit, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0 },
                    new Alert(100021, poiTypes[100021].Name, pt_units) { VoiceAlert = VoiceAlertType.NameAndLimit, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0 },
                    new Alert(100050, poiTypes[100050].Name, pt_units) { BeeperDistance = pt_metric ? 400 : 402.336 } ,
                    new Alert(100051, poiTypes[100051].Name, pt_units) { BeeperDistance = pt_metric ? 400 : 402.336 },
                    new Alert(100400, poiTypes[100400].Name, pt_units) { BeeperDistance = pt_metric ? 400 : 402.336 },
                    new Alert(3, poiTypes[3].Name, AlertPriority.Medium, pt_units)
                        {
                            VoiceAlert = VoiceAlertType.NameAndDistance,
                            FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0,
                            BeeperDistance = pt_metric ? 150 : 164,
                            BeeperSpeed = pt_metric ? 10 : 6,
                            PopupWindowType = WindowView.Detached
                        },
                    new Alert(100220, poiTypes[100220].Name, AlertPriority.Medium, pt_units)
                        {
                            VoiceAlert = VoiceAlertType.NameAndDistance,
                            FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0,
                            IconIndex = POIType.POITypeDefaultIcon(100220, region),
                            PopupWindowType = WindowView.Detached
                        },
                    new Alert(100300, poiTypes[100300].Name, AlertPriority.Low, pt_units)
                        {
                            VoiceAlert = VoiceAlertType.NameAndDistance,
                            FirstWarningDistance = pt_metric ? 425 : 402.336,
                            ContWarningDistance = 0, BeeperDistance = 0,
                            IconIndex = POIType.POITypeDefaultIcon(100300, region),
                            PopupWindowType = WindowView.Detached
                        },
                    new Alert(100510, poiTypes[100510].Name, AlertPriority.Low, pt_units)
                        {
                            VoiceAlert = VoiceAlertType.NameAndDistance,
                            ContWarningDistance = pt_metric ? 100 : 100.584, BeeperDistance = 0,
                            ColorArgb = 0xD09E9E9E,
                            PopupWindowType = WindowView.Detached
                        },
                 new Alert(100526, poiTypes[100526].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100601, poiTypes[100601].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100600, poiTypes[100600].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached }
                };
                    // Runs after every initializer, so it clears FirstWarningSound on every FR/BE
                    // alert, whatever the constructor set.
                    alerts.ForEach(a => a.FirstWarningSound = null);
                    return alerts;

                // GB and US share one list. Unlike FR/BE and RU/BY/KZ, no pass follows, so the
                // list is returned as built.
                case "GB":
                case "US":
                    return new List<Alert>() {
                   new Alert(poiTypes[1].Name, pt_units) {
                       // Codes with no entry in the POI type table, such as 192, can still be
                       // matched to this alert. AssignRadarTypes then takes their violations from
                       // the other codes listed here.
                       Codes = new int[] {1, 192},
                       ContWarningDistance = pt_metric ? 200 : 201.168,
                       ColorArgb = POIType.POITypeDefaultColor(1),
                       IconIndex = POIType.POITypeDefaultIcon(1, region)
                   },
                   new Alert(100001, poiTypes[100001].Name, pt_units) { ContWarningDistance = pt_metric ? 200 : 201.168 },
                   new Alert(poiTypes[2].Name, pt_units) {
                       Codes = new int[] { 2, 68 },
                       ContWarningDistance = pt_metric ? 200 : 201.168,
                       ColorArgb = POIType.POITypeDefaultColor(2),
                       IconIndex = POIType.POITypeDefaultIcon(2)
                   },
                   new Alert(poiTypes[4].Name, pt_units) {
                       Codes = new int[] {4, 100010, 100011, 227 },
                       FirstWarningDistance = pt_metric ? 425 : 402.336,
                       ContWarningDistance = 0, BeeperDistance = 0,
                       ColorArgb = 0xD0FF5722,
                       IconIndex = POIType.POITypeDefaultIcon(4, region)
                   },
                   new Alert(100400, poiTypes[100400].Name, pt_units) { VariableDistanceWarning = false, FirstWarningDistance = pt_metric ? 1250 : 1207.008, ContWarningDistance = pt_metric ? 200 : 201.168, BeeperDistance = pt_metric ? 1200 : 1207.008 },
                   new Alert(3, poiTypes[3].Name, AlertPriority.Medium, pt_units)
                        {
                            VoiceAlert = VoiceAlertType.NameAndDistance,
                            FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0,
                            BeeperDistance = pt_metric ? 800 : 804.672,
                            ColorArgb = POIType.POITypeDefaultColor(3),
                            IconIndex = POIType.POITypeDefaultIcon(3),
                            PopupWindowType = WindowView.Detached
                        },
                  new Alert(poiTypes[5].Name, pt_units) {
                      Codes = new int[] {5, 193},
                      Priority = AlertPriority.Medium,
                      VariableDistanceWarning = false,
                      FirstWarningDistance = pt_metric? 1250 : 1207.008, FirstWarningRelativeSpeed = pt_metric ? -8 : -5,
                      ContWarningDistance = pt_metric ? 200 : 201.168,
                      BeeperDistance = 0,
                      ColorArgb = POIType.POITypeDefaultColor(5),
                      IconIndex = POIType.POITypeDefaultIcon(5)
                  },
                 new Alert(100526, poiTypes[100526].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100601, poiTypes[100601].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100600, poiTypes[100600].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100602, poiTypes[100602].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached }};

                // RU, BY and KZ share the longest list, and one pass runs after it is built.
                case "RU":
                case "BY":
                case "KZ":
                    alerts = new List<Alert>() {
                new Alert(100070, poiTypes[100070].Name, pt_units) { FirstWarningRelativeSpeed = pt_metric ? 5 : 3 },
                new Alert(poiTypes[1].Name, pt_units) { Codes = new int[] {1, 192}, FirstWarningRelativeSpeed = pt_metric ? 5 : 3, ColorArgb = POIType.POITypeDefaultColor(1), IconIndex = POIType.POITypeDefaultIcon(1, region) },
                new Alert(100040, poiTypes[100040].Name, pt_units) { IconIndex = POIType.POITypeDefaultIcon(100040, region) },
                new Alert(poiTypes[100014].Name, pt_units) { Codes = new int[] {100014, 100015, 100016}, FirstWarningRelativeSpeed = pt_metric ? 5 : 3, ColorArgb = POIType.POITypeDefaultColor(100014), IconIndex = POIType.POITypeDefaultIcon(100040, region) },
                new Alert(100203, poiTypes[100203].Name, pt_units) { FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = pt_metric ? 800 : 804.672, BeeperSpeed = pt_metric ? 10 : 6, PopupWindowType = WindowView.Detached },
                new Alert(poiTypes[4].Name, pt_units) { Codes = new int[] {4, 100010, 100011, 227 }, FirstWarningRelativeSpeed = pt_metric ? 5 : 3, ContWarningDistance = pt_metric ? 200 : 201.168, ColorArgb = POIType.POITypeDefaultColor(4), IconIndex = POIType.POITypeDefaultIcon(4, region) },
                new Alert(poiTypes[2].Name, pt_units) { Codes = new int[] { 2, 68 }, ColorArgb = POIType.POITypeDefaultColor(2), IconIndex = POIType.POITypeDefaultIcon(2) },
                new Alert(100020, poiTypes[100020].Name, pt_units) { VoiceAlert = VoiceAlertType.NameAndLimit, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0 },
                new Alert(100021, poiTypes[100021].Name, pt_units) { VoiceAlert = VoiceAlertType.NameAndLimit, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0 },
                new Alert(100400, poiTypes[100400].Name, pt_units) { FirstWarningRelativeSpeed = pt_metric ? 5 : 3 },
                new Alert(100071, poiTypes[100071].Name, AlertPriority.Medium, pt_units)
                        {
                            VoiceAlert = VoiceAlertType.NameAndDistance,
                            FirstWarningDistance = pt_metric ? 425 : 402.336,
                            ContWarningDistance = 0,
                            BeeperDistance = pt_metric ? 800 : 804.672,
                            BeeperSpeed = pt_metric ? 10 : 6,
                            PopupWindowType = WindowView.Detached
                        },
                new Alert(3, poiTypes[3].Name, AlertPriority.Medium, pt_units)
                        {
                            VoiceAlert = VoiceAlertType.NameAndDistance,
                            FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0,
                            BeeperSpeed = pt_metric ? 10 : 6,
                            PopupWindowType = WindowView.Detached
                        },
                new Alert(poiTypes[100230].Name, pt_units) { Codes = new int[] {100230, 206 }, FirstWarningRelativeSpeed = pt_metric ? 5 : 3, ContWarningDistance = 0, Priority = AlertPriority.Medium, ColorArgb = POIType.POITypeDefaultColor(100230), IconIndex = POIType.POITypeDefaultIcon(100230, region) },
                new Alert(poiTypes[5].Name, pt_units) { Codes = new int[] {5, 193},  Priority = AlertPriority.Medium, VoiceAlert = VoiceAlertType.NameAndLimit, FirstWarningRelativeSpeed = pt_metric ? 16 : 10, ContWarningDistance = 0, BeeperDistance = 0, ColorArgb = 0xD09E9E9E, IconIndex = POIType.POITypeDefaultIcon(100400) },
                new Alert(100404, poiTypes[100404].Name, AlertPriority.Medium, pt_units) { FirstWarningRelativeSpeed = pt_metric ? 5 : 3, ContWarningDistance = 0, BeeperDistance = pt_metric ? 400 : 402.336 },
                new Alert(100403, poiTypes[100403].Name, AlertPriority.Medium, pt_units) { FirstWarningRelativeSpeed = pt_metric ? 5 : 3, VoiceAlert = VoiceAlertType.NameAndDistance, ContWarningDistance = 0, BeeperDistance = 0 },
                new Alert(100205, poiTypes[100205].Name, AlertPriority.Medium, pt_units) { VoiceAlert = VoiceAlertType.OnlyName, FirstWarningDistance = pt_metric ? 200 : 201.168, VariableDistanceWarning = false, ContWarningDistance = 0, BeeperDistance = pt_metric ? 200 : 220, BeeperSpeed = pt_metric ? 10 : 6 },
                new Alert(100250, poiTypes[100250].Name, AlertPriority.Medium, pt_units) { FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = pt_metric ? 800 : 804.672, PopupWindowType = WindowView.Detached },
                new Alert(100300, poiTypes[100300].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.None, FirstWarningRelativeSpeed = pt_metric ? 10 : 6, FirstWarningDistance = pt_metric ? 200 : 201.168, FirstWarningSound = null, ContWarningDistance = 0, BeeperDistance = 0, IconIndex = POIType.POITypeDefaultIcon(100300, region), PopupWindowType = WindowView.Detached },
                new Alert(100240, poiTypes[100240].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, FirstWarningDistance = pt_metric? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0, ColorArgb = POIType.POITypeDefaultColor(100240), IconIndex = POIType.POITypeDefaultIcon(100240), PopupWindowType = WindowView.Detached },
                new Alert(poiTypes[100220].Name, pt_units) { Codes = new int[] {100220, 6,  197}, Priority = AlertPriority.Low, VoiceAlert = VoiceAlertType.NameAndDistance, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0, IconIndex = POIType.POITypeDefaultIcon(100220), ColorArgb = POIType.POITypeDefaultColor(100220), PopupWindowType = WindowView.Detached },
                new Alert(poiTypes[100500].Name, pt_units) { Codes = new int[] {100500, 100}, Priority = AlertPriority.Low, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0, ColorArgb = POIType.POITypeDefaultColor(100500), IconIndex = POIType.POITypeDefaultIcon(100500), PopupWindowType = WindowView.Detached },
                new Alert(poiTypes[100501].Name, pt_units) { Codes = new int[] {100501, 101}, Priority = AlertPriority.Low, VoiceAlert = VoiceAlertType.LimitAndDistance, FirstWarningDistance = pt_metric ? 425 : 402.336, FirstWarningRelativeSpeed = 0, ContWarningDistance = 0, BeeperDistance = 0, ColorArgb = POIType.POITypeDefaultColor(100501), IconIndex = POIType.POITypeDefaultIcon(100501), PopupWindowType = WindowView.Detached },
                new Alert(poiTypes[100503].Name, pt_units) { Codes = new int[] {100503, 103}, Priority = AlertPriority.Low, VoiceAlert = VoiceAlertType.NameAndDistance, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0, ColorArgb = POIType.POITypeDefaultColor(100503), IconIndex = POIType.POITypeDefaultIcon(100503), PopupWindowType = WindowView.Detached },
                new Alert(poiTypes[100504].Name, pt_units) { Codes = new int[] {100504, 104}, Priority = AlertPriority.Low, VoiceAlert = VoiceAlertType.NameAndDistance, FirstWarningRelativeSpeed = 0, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0, ColorArgb = POIType.POITypeDefaultColor(100504), IconIndex = POIType.POITypeDefaultIcon(100504), PopupWindowType = WindowView.Detached },
                new Alert(poiTypes[100505].Name, pt_units) { Codes = new int[] {100505, 105}, Priority = AlertPriority.Low, VoiceAlert = VoiceAlertType.NameAndDistance, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0, ColorArgb = POIType.POITypeDefaultColor(100505), IconIndex = POIType.POITypeDefaultIcon(100505), PopupWindowType = WindowView.Detached },
                new Alert(poiTypes[100502].Name, pt_units) { Codes = new int[] {100502, 102, 200}, Priority = AlertPriority.Low, VoiceAlert = VoiceAlertType.NameAndDistance, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0, ColorArgb = POIType.POITypeDefaultColor(100502), IconIndex = POIType.POITypeDefaultIcon(100502), PopupWindowType = WindowView.Detached },
                new Alert(100601, poiTypes[100601].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                new Alert(100600, poiTypes[100600].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                new Alert(poiTypes[100526].Name, pt_units) { Codes = new int[] {100526, 106}, Priority = AlertPriority.Low, VoiceAlert = VoiceAlertType.NameAndDistance, ContWarningDistance = 0, ColorArgb = POIType.POITypeDefaultColor(100526), IconIndex = POIType.POITypeDefaultIcon(100526), PopupWindowType = WindowView.Detached }
                };
                    // Overwrites ContWarningSound on every alert of the three regions, including
                    // any sound set in the initializers above.
                    alerts.ForEach(a => a.ContWarningSound = "zimbot");
                    return alerts;

                // Several BR alerts carry a code and a name that belong to different types. For
                // example, the alert for code 7 is labeled with the name of type 100230, and the
                // ones for 14 and 8 take their names from 100525 and 100502.
                case "BR":
                    return new List<Alert>() { new Alert(1, poiTypes[1].Name, pt_units),
                 new Alert(2, poiTypes[2].Name, pt_units),
                 new Alert(100400, poiTypes[100400].Name, pt_units),
                 new Alert(3, poiTypes[3].Name, AlertPriority.Medium, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperSpeed = pt_metric ? 10 : 6, PopupWindowType = WindowView.Detached },
                 new Alert(5, poiTypes[5].Name, AlertPriority.Medium, pt_units) { VoiceAlert = VoiceAlertType.NameAndLimit, FirstWarningRelativeSpeed = pt_metric ? -5 : -3, ContWarningDistance = 0, BeeperDistance = 0 },
                 new Alert(7, poiTypes[100230].Name, AlertPriority.Medium, pt_units) { ColorArgb = POIType.POITypeDefaultColor(100230), IconIndex = POIType.POITypeDefaultIcon(100230) },
                 new Alert(14, poiTypes[100525].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, ContWarningDistance = 0, BeeperDistance = 0, ColorArgb = POIType.POITypeDefaultColor(100525), IconIndex = POIType.POITypeDefaultIcon(100525), PopupWindowType = WindowView.Detached },
                 new Alert(8, poiTypes[100502].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, FirstWarningDistance = pt_metric? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0, ColorArgb = POIType.POITypeDefaultColor(100502), IconIndex = POIType.POITypeDefaultIcon(100502), PopupWindowType = WindowView.Detached },
                 new Alert(100526, poiTypes[100526].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100601, poiTypes[100601].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100600, poiTypes[100600].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100602, poiTypes[100602].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached }};

                // ES gets its own list: section types 4, 100010 and 100011 share one alert, and
                // the usual camera, mobile and hazard codes follow.
                case "ES":
                    return new List<Alert>() {
                 new Alert(1, poiTypes[1].Name, pt_units),
                 new Alert(2, poiTypes[2].Name, pt_units),
                 new Alert(poiTypes[4].Name, pt_units) { Codes = new int[] {4, 100010, 100011}, ContWarningDistance = pt_metric ? 200 : 201.168, IconIndex = POIType.POITypeDefaultIcon(4), ColorArgb = POIType.POITypeDefaultColor(4) },
                 new Alert(100400, poiTypes[100400].Name, pt_units),
                 new Alert(3, poiTypes[3].Name, AlertPriority.Medium, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperSpeed = pt_metric ? 10 : 6, PopupWindowType = WindowView.Detached },
                 new Alert(5, poiTypes[5].Name, AlertPriority.Medium, pt_units) { VoiceAlert = VoiceAlertType.NameAndLimit, FirstWarningRelativeSpeed = pt_metric ? -5 : -3, ContWarningDistance = 0, BeeperDistance = 0 },
                 new Alert(100526, poiTypes[100526].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100601, poiTypes[100601].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100600, poiTypes[100600].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100602, poiTypes[100602].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached }};

                // Code 5 is created with Active false, so AssignRadarTypes marks speedtraps of
                // that type DisabledByAlert in IL until the user turns it on.
                case "IL":
                    return new List<Alert>() {
                 new Alert(1, poiTypes[1].Name, pt_units),
                 new Alert(2, poiTypes[2].Name, pt_units),
                 new Alert(100203, poiTypes[100203].Name, pt_units) { FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = pt_metric ? 800 : 804.672, BeeperSpeed = pt_metric ? 10 : 6, PopupWindowType = WindowView.Detached },
                 new Alert(100400, poiTypes[100400].Name, pt_units),
                 new Alert(3, poiTypes[3].Name, AlertPriority.Medium, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperSpeed = pt_metric ? 10 : 6, PopupWindowType = WindowView.Detached },
                 new Alert(5, poiTypes[5].Name, AlertPriority.Medium, pt_units) { Active = false },
                 new Alert(100300, poiTypes[100300].Name, AlertPriority.Low, pt_units) { FirstWarningDistance = pt_metric ? 425 : 402.336, ContWarningDistance = 0, BeeperDistance = 0, IconIndex = POIType.POITypeDefaultIcon(100300, region), PopupWindowType = WindowView.Detached },
                 new Alert(100526, poiTypes[100526].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100601, poiTypes[100601].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100600, poiTypes[100600].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100602, poiTypes[100602].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached }};

                // Any other region, including a null or empty one, gets this list.
                default:
                    return new List<Alert>() {
                 new Alert(poiTypes[1].Name, pt_units) { Codes = new int[] {1, 192}, ColorArgb = POIType.POITypeDefaultColor(1), IconIndex = POIType.POITypeDefaultIcon(1, region) },
                 new Alert(100001, poiTypes[100001].Name, pt_units),
                 new Alert(poiTypes[2].Name, pt_units) { Codes = new int[] { 2, 68 }, ColorArgb = POIType.POITypeDefaultColor(2), IconIndex = POIType.POITypeDefaultIcon(2) },
                 new Alert(poiTypes[4].Name, pt_units) { Codes = new int[] {4, 100010, 100011, 227}, ColorArgb = 0xD0FF5722, IconIndex = POIType.POITypeDefaultIcon(4, region) },
                 new Alert(100400, poiTypes[100400].Name, pt_units),
                 new Alert(3, poiTypes[3].Name, AlertPriority.Medium, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, ContWarningDistance = 0, BeeperSpeed = pt_metric ? 10 : 6, PopupWindowType = WindowView.Detached },
                 new Alert(poiTypes[5].Name, pt_units) { Codes = new int[] {5, 193}, Priority = AlertPriority.Medium, VoiceAlert = VoiceAlertType.NameAndLimit, FirstWarningRelativeSpeed = pt_metric ? -5 : -3, ContWarningDistance = 0, BeeperDistance = 0, ColorArgb = POIType.POITypeDefaultColor(5), IconIndex = POIType.POITypeDefaultIcon(5) },
                 new Alert(100526, poiTypes[100526].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100601, poiTypes[100601].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100600, poiTypes[100600].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached },
                 new Alert(100602, poiTypes[100602].Name, AlertPriority.Low, pt_units) { VoiceAlert = VoiceAlertType.NameAndDistance, PopupWindowType = WindowView.Detached }};
            }
        }

        /// <summary>
        /// Builds the full POI type table for a region, with names looked up by code and a
        /// "lang-region" key. Dictionary.Add throws on a repeated key, so each code appears once.
        /// Several flags depend on the region: for example, AllowedAsRealtime for 100050, 100051
        /// and 100401 is true only for FR and BE.
        /// </summary>
        protected Dictionary<int, POIType> CreateDefaultPOITypes(string region, string lang)
        {
            Dictionary<int, POIType> poiTypes;
            // For lang "en" and region "GB" this gives "en-GB". LoadPOITypes passes the region as
            // lang when Language is empty, which yields "FR-FR" for region "FR".
            string lang_region = $"{lang}-{region}";

            poiTypes = new Dictionary<int, POIType>();

            poiTypes.Add(-2, new POIType(POITypeCode.Eraser, POIType.POITypeName(-2, lang_region), 1));
            poiTypes.Add(1, new POIType(POITypeCode.FixedSpeedCamera, POIType.POITypeName(1, lang_region)) { AllowedAsRealtime = true, IconIndex = POIType.POITypeDefaultIcon(1, region) });
            poiTypes.Add(2, new POIType(POITypeCode.RedlightAndSpeedCamera, POIType.POITypeName(2, lang_region), 10));
            poiTypes.Add(3, new POIType(POITypeCode.RedlightCamera, POIType.POITypeName(3, lang_region), 8));
            poiTypes.Add(4, new POIType(POITypeCode.SectionCamera, POIType.POITypeName(4, lang_region)) { Parameters = 16, IconIndex = POIType.POITypeDefaultIcon(4, region) });
            poiTypes.Add(5, new POIType(POITypeCode.PossibleMobileSpeedCamera, POIType.POITypeName(5, lang_region)));
            poiTypes.Add(100001, new POIType(POITypeCode.VariableSpeedCamera, POIType.POITypeName(100001, lang_region)));
            poiTypes.Add(100010, new POIType(POITypeCode.SectionStart, POIType.POITypeName(100010, lang_region)) { Parameters = 34, IconIndex = POIType.POITypeDefaultIcon(100010, region) });
            poiTypes.Add(100011, new POIType(POITypeCode.SectionFinish, POIType.POITypeName(100011, lang_region)) { Parameters = 34, IconIndex = POIType.POITypeDefaultIcon(100011, region) });
            poiTypes.Add(100013, new POIType(POITypeCode.SectionVirtualFinish, POIType.POITypeName(100013, lang_region), 1) { HideOnMap = true });
            poiTypes.Add(100014, new POIType(POITypeCode.SectionSpeed, POIType.POITypeName(100014, lang_region)) { Parameters = 16, IconIndex = POIType.POITypeDefaultIcon(100014, region) });
            poiTypes.Add(100015, new POIType(POITypeCode.SectionSpeedStart, POIType.POITypeName(100015, lang_region)) { Parameters = 34, IconIndex = POIType.POITypeDefaultIcon(100015, region) });
            poiTypes.Add(100016, new POIType(POITypeCode.SectionSpeedFinish,  POIType.POITypeName(100016, lang_region)) { Parameters = 34, IconIndex = POIType.POITypeDefaultIcon(100016, region) });
            poiTypes.Add(100020, new POIType(POITypeCode.TunnelSpeedCamera, POIType.POITypeName(100020, lang_region)) { Parameters = 2 });
            poiTypes.Add(100021, new POIType(POITypeCode.TunnelExitSpeedCamera, POIType.POITypeName(100021, lang_region)) { Parameters = 2 });
            poiTypes.Add(100040, new POIType(POITypeCode.MultifunctionRadar, POIType.POITypeName(100040, lang_region)) { IconIndex = POIType.POITypeDefaultIcon(100040, region) });
            poiTypes.Add(100050, new POIType(POITypeCode.RadarAutonome, POIType.POITypeName(100050, lang_region)) { AllowedAsRealtime = region == "FR" || region == "BE" });
            poiTypes.Add(100051, new POIType(POITypeCode.RadarDeChantier, POIType.POITypeName(100051, lang_region)) { AllowedAsRealtime = region == "FR" || region == "BE" });
            poiTypes.Add(100030, new POIType(POITypeCode.RadarDiscriminant, POIType.POITypeName(100030, lang_region)));
            poiTypes.Add(100060, new POIType(POITypeCode.Gatso, POIType.POITypeName(100060, lang_region)));
            // Both Strelka types are hidden in every region except RU, and that includes BY and
            // KZ.
            poiTypes.Add(100070, new POIType(POITypeCode.StrelkaST, POIType.POITypeName(100070, lang_region)) { Hidden = region != "RU" });
            poiTypes.Add(100071, new POIType(POITypeCode.StrelkaVideo, POIType.POITypeName(100071, lang_region), 12) { Hidden = region != "RU" });
            poiTypes.Add(100200, new POIType(POITypeCode.DistanceCamera, POIType.POITypeName(100200, lang_region), 4));
            poiTypes.Add(100201, new POIType(POITypeCode.ObligatoryStopCamera, POIType.POITypeName(100201, lang_region), 8));
            poiTypes.Add(100202, new POIType(POITypeCode.OvertakeCamera, POIType.POITypeName(100202, lang_region), 4));
            poiTypes.Add(100203, new POIType(POITypeCode.BusLaneControl, POIType.POITypeName(100203, lang_region), 4));
            poiTypes.Add(100204, new POIType(POITypeCode.ZTLCamera, POIType.POITypeName(100204, lang_region), 8));
            poiTypes.Add(100205, new POIType(POITypeCode.StopAndParkingCamera, POIType.POITypeName(100205, lang_region), 36));
            poiTypes.Add(100206, new POIType(POITypeCode.CrosswalkCamera, POIType.POITypeName(100206, lang_region), 8));
            poiTypes.Add(100220, new POIType(POITypeCode.RailwayCross, POIType.POITypeName(100220, lang_region), 8) { IconIndex = POIType.POITypeDefaultIcon(100220, region) });
            poiTypes.Add(100230, new POIType(POITypeCode.PoliceStation, POIType.POITypeName(100230, lang_region), 1));
            poiTypes.Add(100240, new POIType(POITypeCode.TrafficCamera, POIType.POITypeName(100240, lang_region), 1));
            poiTypes.Add(100250, new POIType(POITypeCode.WeighInMotion, POIType.POITypeName(100250, lang_region), 1));
            poiTypes.Add(100300, new POIType(POITypeCode.FakeSpeedCamera, POIType.POITypeName(100300, lang_region), 1) { IconIndex = POIType.POITypeDefaultIcon(100300, region) });
            poiTypes.Add(100400, new POIType(POITypeCode.RadarMobile, POIType.POITypeName(100400, lang_region)) { AllowedAsRealtime = true });
            poiTypes.Add(100401, new POIType(POITypeCode.RadarMobileSurPont, POIType.POITypeName(100401, lang_region)) { AllowedAsRealtime = region == "FR" || region == "BE" });
            poiTypes.Add(100402, new POIType(POITypeCode.HiddenMobileRadar, POIType.POITypeName(100402, lang_region)));
            // Hidden only in BR. Realtime reports are allowed everywhere except FR, BE, BR and GB.
            poiTypes.Add(100403, new POIType(POITypeCode.NotConstantPoliceLocation, POIType.POITypeName(100403, lang_region), 14) { Hidden = region == "BR", AllowedAsRealtime = region != "FR" && region != "BE" && region != "BR" && region != "GB" });
            poiTypes.Add(100404, new POIType(POITypeCode.SectionSpeedMobile, POIType.POITypeName(100404, lang_region)));
            poiTypes.Add(100500, new POIType(POITypeCode.Pedestrians, POIType.POITypeName(100500, lang_region), 1));
            poiTypes.Add(100501, new POIType(POITypeCode.SpeedLimitSign, POIType.POITypeName(100501, lang_region), 1));
            poiTypes.Add(100502, new POIType(POITypeCode.SpeedBump, POIType.POITypeName(100502, lang_region), 1));
            // Realtime reports for this type are allowed only in RU, BY, KZ and BR.
            poiTypes.Add(100503, new POIType(POITypeCode.BadRoad, POIType.POITypeName(100503, lang_region), 1) { AllowedAsRealtime = region == "RU" || region == "BY" || region == "KZ" || region == "BR" });
            poiTypes.Add(100504, new POIType(POITypeCode.DangerousTurn, POIType.POITypeName(100504, lang_region), 1));
            poiTypes.Add(100505, new POIType(POITypeCode.DangerousCrossroads, POIType.POITypeName(100505, lang_region), 1));
            poiTypes.Add(100510, new POIType(POITypeCode.BlackSpot, POIType.POITypeName(100510, lang_region), 1));
            poiTypes.Add(100520, new POIType(POITypeCode.Zone20, POIType.POITypeName(100520, lang_region), 1) { Parameters = 2 });
            poiTypes.Add(100521, new POIType(POITypeCode.Zone30, POIType.POITypeName(100521, lang_region), 1) { Parameters = 2 });
            poiTypes.Add(100522, new POIType(POITypeCode.ResidentalArea, POIType.POITypeName(100522, lang_region), 1) { Parameters = 2 });
            poiTypes.Add(100523, new POIType(POITypeCode.SchoolSpeedZone, POIType.POITypeName(100523, lang_region), 1) { Parameters = 2 });
            poiTypes.Add(100526, new POIType(POITypeCode.OtherDanger, POIType.POITypeName(100526, lang_region), 1) { AllowedAsRealtime = true });
            poiTypes.Add(100525, new POIType(POITypeCode.TollRoad, POIType.POITypeName(100525, lang_region), 1));
            poiTypes.Add(100540, new POIType(POITypeCode.AgglomerationEntry, POIType.POITypeName(100540, lang_region), 1) { Parameters = 2 });
            poiTypes.Add(100590, new POIType(POITypeCode.ProximityAlert, POIType.POITypeName(100590, lang_region), 1));
            poiTypes.Add(100600, new POIType(POITypeCode.Accident, POIType.POITypeName(100600, lang_region), 1) { Parameters = 5 });
            poiTypes.Add(100601, new POIType(POITypeCode.ObjectOnRoad, POIType.POITypeName(100601, lang_region), 1) { Parameters = 5 });
            poiTypes.Add(100602, new POIType(POITypeCode.Roadworks, POIType.POITypeName(100602, lang_region), 1) { Parameters = 5 });

            return poiTypes;
        }

        /// <summary>
        /// Loads once: when POITypes is already set it returns true without reading the file again.
        /// With no file, it builds defaults and writes them. Any exception from the read, the build
        /// or the write ends with POITypes null and false, so a later call tries again.
        /// </summary>
        public bool LoadPOITypes()
        {
            bool res = true;
            Dictionary<int, POIType> poiTypes;

            if (this.POITypes != null)
                return res;

            using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                poiTypes = null;
                List<POIType> list = null;
                IsolatedStorageFileStream stream = null;

                try
                {
                    if (isf.FileExists(POITYPES_FILENAME))
                    {
                        // The file's list is keyed by Code. A repeated code makes ToDictionary
                        // throw, and the catch block below handles it.
                        poiTypes = new Dictionary<int, POIType>(
                            (list = LoadPOITypesList(stream = isf.OpenFile(POITYPES_FILENAME, FileMode.Open, FileAccess.Read)))
                            .ToDictionary(p => p.Code)
                            );
                    }
                    else
                    {
                        // An empty Language falls back to the region code as the language part of
                        // the name key.
                        poiTypes = CreateDefaultPOITypes(RegionSystem.Region, (String.IsNullOrEmpty(RegionSystem.Language) ? RegionSystem.Region : RegionSystem.Language));
                        list = poiTypes.Values.ToList();
                        // The file is written right away, so the next start reads it instead of
                        // rebuilding. If this write fails, the catch also drops the defaults
                        // already built.
                        SavePOITypesList(list, stream = isf.OpenFile(POITYPES_FILENAME, FileMode.Create, FileAccess.Write));
                    }
                }
                catch
                {
                    poiTypes = null;
                    res = false;
                }
                finally
                {
                    // The stream is assigned inside the call's argument list, so it is non-null
                    // whenever OpenFile succeeded, even if the read or write then threw.
                    if (stream != null)
                        stream.Close();

                    // Runs on success and failure alike, so a failed load leaves POITypes null
                    // rather than keeping a partly built table.
                    this.POITypes = poiTypes;
                }
            }

            return res;
        }

        /// <summary>
        /// Returns false without touching the file when no table is loaded. Otherwise it writes the
        /// current values under the lock, and FileMode.Create replaces any earlier content.
        /// </summary>
        public bool SavePOITypes()
        {
            // Takes a local copy of the reference, so the null check and the write use the same
            // dictionary even if the property is reassigned meanwhile.
            Dictionary<int, POIType> poiTypes = this.POITypes;
            bool res = true;

            if (poiTypes != null)
            {
                lock (_LockObject)
                {
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        var list = poiTypes.Values.ToList();
                        IsolatedStorageFileStream stream = null;

                        try
                        {
                            SavePOITypesList(list, stream = isf.OpenFile(POITYPES_FILENAME, FileMode.Create, FileAccess.Write));
                        }
                        catch
                        {
                            res = false;
                        }
                        finally
                        {
                            if (stream != null)
                                stream.Close();
                        }
                    }
                }
                return res;
            }
            return false;
        }

        /// <summary>
        /// Like LoadPOITypes: it returns true at once when Alerts is already set, builds and saves
        /// defaults when the file is absent, and leaves Alerts null with false on any exception.
        /// </summary>
        public bool LoadAlertsList()
        {
            bool res = true;

            if (this.Alerts != null)
                return res;

            using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                IsolatedStorageFileStream stream = null;
                List<Alert> alerts = null;

                try
                {
                    if (isf.FileExists(ALERTSLIST_FILENAME))
                    {
                        alerts = LoadAlertsList(stream = isf.OpenFile(ALERTSLIST_FILENAME, FileMode.Open, FileAccess.Read));
                        // Each stored alert gets its SetFriendlyDistanceValues call here, before
                        // it becomes visible through Alerts.
                        alerts.ForEach(a => a.SetFriendlyDistanceValues());
                    }
                    else
                    {
                        // Uses the loaded POITypes. If they are null, or come from a stored file
                        // lacking a code the region's list indexes, the build throws and the load
                        // returns false.
                        alerts = CreateDefaultAlerts(RegionSystem.Region, POITypes);
                        SaveAlertsList(alerts, stream = isf.OpenFile(ALERTSLIST_FILENAME, FileMode.Create, FileAccess.Write));
                    }
                }
                catch
                {
                    alerts = null;
                    res = false;
                }
                finally
                {
                    if (stream != null)
                        stream.Close();

                    this.Alerts = alerts;
                }
            }

            return res;
        }

        /// <summary>
        /// Writes the current Alerts under the lock. It returns false when Alerts is null and also
        /// when the write throws.
        /// </summary>
        public bool SaveAlertsList()
        {
            List<Alert> list = this.Alerts;
            bool res = true;

            if (list != null)
            {
                lock (_LockObject)
                {
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        IsolatedStorageFileStream stream = null;

                        try
                        {
                            SaveAlertsList(list, stream = isf.OpenFile(ALERTSLIST_FILENAME, FileMode.Create, FileAccess.Write));
                        }
                        catch
                        {
                            res = false;
                        }
                        finally
                        {
                            if (stream != null)
                                stream.Close();
                        }
                    }
                }
                return res;
            }
            return false;
        }

        /// <summary>
        /// Replaces the contents of the existing Alerts list instead of assigning a new one, so
        /// code holding the old reference sees the new entries, and then writes them. Alerts must
        /// already be non-null, because Clear runs outside the try block. A null argument returns
        /// false and changes nothing.
        /// </summary>
        public bool SaveAlertsList( IEnumerable<Alert> list)
        {
            bool res = true;
            if (list != null)
            {
                lock (_LockObject)
                {
                    Alerts.Clear();
                    foreach (Alert alert in list)
                    {
                        Alerts.Add(alert);
                    }

                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        IsolatedStorageFileStream stream = null;

                        try
                        {
                            SaveAlertsList(Alerts, stream = isf.OpenFile(ALERTSLIST_FILENAME, FileMode.Create, FileAccess.Write));
                        }
                        catch
                        {
                            res = false;
                        }
                        finally
                        {
                            if (stream != null)
                                stream.Close();
                        }
                    }
                }
                return res;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds default types and alerts for the given region and language, with lang used as
        /// given and no fallback to the region, and writes both files. Write errors are swallowed,
        /// and the in-memory state is replaced whether or not the files were written.
        /// </summary>
        public void RestoreAlertsList(string region, string lang)
        {
            Dictionary<int, POIType> poiTypes;
            List<Alert> alertsList;

            poiTypes = CreateDefaultPOITypes(region, lang);
            alertsList = CreateDefaultAlerts(region, poiTypes);

            using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                IsolatedStorageFileStream stream = null;

                try
                {
                    stream = isf.OpenFile(POITYPES_FILENAME, FileMode.Create, FileAccess.Write);
                    SavePOITypesList(poiTypes.Values.ToList(), stream);
                    // The first stream is closed before the variable is reused, so the finally
                    // block only has to close the alerts file stream.
                    stream.Close();
                    stream = isf.OpenFile(ALERTSLIST_FILENAME, FileMode.Create, FileAccess.Write);
                    SaveAlertsList(alertsList, stream);
                }
                catch
                {
                }
                finally
                {
                    if (stream != null)
                        stream.Close();
                }
            }

            this.POITypes = poiTypes;
            this.Alerts = alertsList;
        }

        /// <summary>
        /// Migration on the stored files only: POITypes and Alerts in memory are left alone. It
        /// swaps codes 2 and 3 in the type file and adds a crosswalk camera type. Unless
        /// onlyPoiTypes is set, it swaps the same codes in every alert and fills in defaults for
        /// ru-RU. Any exception is swallowed, so a failure after the type file is rewritten leaves
        /// that file migrated and the alerts file not.
        /// </summary>
        public void ReverseRedlightSpeedTypesAddCrosswalk(string region, string lang, bool metric, bool onlyPoiTypes)
        {
            string lang_region = $"{lang}-{region}";

            using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                try
                {
                    if (isf.FileExists(POITYPES_FILENAME))
                    {
                        List<POIType> poiTypes;

                        using (var stream = isf.OpenFile(POITYPES_FILENAME, FileMode.Open, FileAccess.Read))
                        {
                            poiTypes = LoadPOITypesList(stream);
                        }

                        // Each element is tested once, so one pass swaps both codes without a
                        // temporary value. For example, types with codes 2, 3, 5 end up as 3, 2,
                        // 5.
                        poiTypes.ForEach(p => { if (p.Code == 2) p.Code = 3; else if (p.Code == 3) p.Code = 2; });
                        int index = poiTypes.FindIndex(p => p.Code == 100220); // railway
                        // When no 100220 type exists, no crosswalk type is added, but the swapped
                        // list is still written.
                        if (index >= 0)
                        {
                            // before railway crossing
                            poiTypes.Insert(index, new POIType(POITypeCode.CrosswalkCamera, POIType.POITypeName(100206, lang_region), 8));
                        }

                        using (var stream = isf.OpenFile(POITYPES_FILENAME, FileMode.Create, FileAccess.Write))
                        {
                            SavePOITypesList(poiTypes, stream);
                        }
                    }

                    if (onlyPoiTypes == false && isf.FileExists(ALERTSLIST_FILENAME))
                    {
                        List<Alert> alertsList;

                        using (var stream = isf.OpenFile(ALERTSLIST_FILENAME, FileMode.Open, FileAccess.Read))
                        {
                            alertsList = LoadAlertsList(stream);
                        }

                        // A case-sensitive exact match: lang "ru" with region "RU" qualifies, and
                        // "RU-RU" or "ru-BY" do not.
                        bool ru = lang_region == "ru-RU";
                        int[] affectedCodes = ru ?
                            new int[] { 100070, 1, 100040, 100014, 100015, 100016, 4, 100010, 100011, 100400, 100230, 100404, 100403 }
                            : Array.Empty<int>();

                        alertsList.ForEach(a =>
                        {
                            // Alert codes are swapped in place, so an alert covering 2 and 68 ends
                            // up covering 3 and 68.
                            for (int i = 0; i < a.Codes.Length; i++)
                            {
                                if (a.Codes[i] == 2)
                                    a.Codes[i] = 3;
                                else if (a.Codes[i] == 3)
                                    a.Codes[i] = 2;
                            }

                            if (ru)
                            {
                                // The branches are exclusive and checked in order, so an alert
                                // listing both an affected code and 100526 only gets its relative
                                // speed filled in.
                                if (a.Codes.Any(c => affectedCodes.Contains(c)))
                                {
                                    // Only an infinite relative speed is replaced, and a finite
                                    // value already stored is kept as it is.
                                    if (Double.IsInfinity(a.FirstWarningRelativeSpeed))
                                        a.FirstWarningRelativeSpeed = metric ? 5 : 3;
                                }
                                else if (a.Codes.Contains(100526))  // other danger => + crosswalk 
                                {
                                    // Union appends 106 only when absent and keeps the existing
                                    // order, so codes 100526 become 100526, 106, and a second run
                                    // leaves them unchanged.
                                    a.Codes = a.Codes.Union(new int[] { 106 }).ToArray();
                                }
                                else if (a.Codes.Contains(100501)) // sign limit
                                {
                                    // The voice mode is set for every alert with this code, and
                                    // the relative speed only when it is infinite.
                                    a.VoiceAlert = VoiceAlertType.LimitAndDistance;

                                    if (Double.IsInfinity(a.FirstWarningRelativeSpeed))
                                        a.FirstWarningRelativeSpeed = 0;
                                }
                                else if (a.Codes.Contains(100300)) // blinker
                                {
                                    if (Double.IsInfinity(a.FirstWarningRelativeSpeed))
                                        a.FirstWarningRelativeSpeed = metric ? 10 : 6;
                                }
                                else if (a.Codes.Contains(100504)) // dangerous turn
                                {
                                    if (Double.IsInfinity(a.FirstWarningRelativeSpeed))
                                        a.FirstWarningRelativeSpeed = 0;
                                }
                            }
                        });

                        using (var stream = isf.OpenFile(ALERTSLIST_FILENAME, FileMode.Create, FileAccess.Write))
                        {
                            SaveAlertsList(alertsList, stream);
                        }
                    }

                }
                catch { }
            }
        }

        /// <summary>
        /// Migration: brings old metric defaults of 400 and 800 m to the newer 425 and 825, and for
        /// RU adds the weigh-in-motion alert if missing. It runs only for metric units or RU, and
        /// any failure leaves the file unchanged.
        /// </summary>
        public void UpdateFirstWarningDistanceForTimeToCamera(string region, string lang, UnitsType units)
        {
            using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                try
                {
                    // Decided from the units passed in. Each alert's own Units is checked again
                    // inside the loop.
                    bool metric = units == UnitsType.Metric;
                    bool ru = region == "RU";

                    // When neither condition holds, the file is neither read nor rewritten.
                    if (isf.FileExists(ALERTSLIST_FILENAME) && (metric || ru))
                    {
                        List<Alert> alertsList;

                        using (var stream = isf.OpenFile(ALERTSLIST_FILENAME, FileMode.Open, FileAccess.Read))
                        {
                            alertsList = LoadAlertsList(stream);
                        }

                        alertsList.ForEach(a =>
                        {
                            // Runs for every loaded alert, whether or not its distance changes,
                            // before the file is written back.
                            a.SetFriendlyDistanceValues();

                            // update distances
                            if (a.Units == UnitsType.Metric && a.VariableDistanceWarning == true)
                            {
                                // Matches within one unit of the old value, testing 800 before
                                // 400. For example, 799.6 becomes 825, and 402.336 differs from
                                // 400 by 2.336, so it stays unchanged.
                                if (Math.Abs(a.FirstWarningDistance - 800.0) < 1)
                                    a.FirstWarningDistance = 825;
                                else if (Math.Abs(a.FirstWarningDistance - 400.0) < 1)
                                    a.FirstWarningDistance = 425;
                            }
                        });

                        if (ru)
                        {
                            // The weigh-in-motion alert is added only when no alert covers code
                            // 100250, so running this again does not duplicate it.
                            if (!alertsList.Any(a => a.Codes.Contains(100250)))
                            {
                                // The name is looked up with lang as passed, not with the
                                // "lang-region" form the other builders use.
                                Alert alert = new Alert(100250, POIType.POITypeName(100250, lang), AlertPriority.Medium, units)
                                {
                                    FirstWarningDistance = metric ? 425 : 402.336,
                                    ContWarningDistance = 0,
                                    BeeperDistance = metric ? 800 : 804.672,
                                    PopupWindowType = WindowView.Detached
                                };

                                // Inserting before the first Low alert keeps it ahead of all Low
                                // entries. For example, priorities High, Medium, Low, Low give
                                // index 2. With no Low alert it is appended.
                                int index = alertsList.FindIndex(a => a.Priority == AlertPriority.Low);
                                if (index < 0)
                                    alertsList.Add(alert);
                                else
                                    alertsList.Insert(index, alert);
                            }
                        }

                        using (var stream = isf.OpenFile(ALERTSLIST_FILENAME, FileMode.Create, FileAccess.Write))
                        {
                            SaveAlertsList(alertsList, stream);
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Migration on the stored type file: it adds the virtual section finish type when code
        /// 100013 is absent and leaves the file untouched otherwise. A missing file or any
        /// exception ends the method quietly.
        /// </summary>
        public void AddSectionVirtualEndPOIType(string region, string lang)
        {
            string lang_region;

            lang_region = $"{lang}-{region}";

            using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                try
                {
                    if (isf.FileExists(POITYPES_FILENAME))
                    {
                        List<POIType> poiTypes;

                        using (var stream = isf.OpenFile(POITYPES_FILENAME, FileMode.Open, FileAccess.Read))
                        {
                            poiTypes = LoadPOITypesList(stream);
                        }

                        if (!poiTypes.Any(p => p.Code == 100013))
                        {
                            POIType poiType = new POIType(POITypeCode.SectionVirtualFinish, POIType.POITypeName(100013, lang_region), 0) { HideOnMap = true };

                            int index = poiTypes.FindIndex(p => p.Code == 100014);

                            // The new type goes at the index of the 100014 entry, ahead of it,
                            // unless that entry is absent or last. For example, with 20 types and
                            // 100014 at index 10, it lands at 10. With 100014 at index 19, it is
                            // appended.
                            if (index < 0 || index + 1 >= poiTypes.Count)
                                poiTypes.Add(poiType);
                            else
                                poiTypes.Insert(index, poiType);

                            using (var stream = isf.OpenFile(POITYPES_FILENAME, FileMode.Create, FileAccess.Write))
                            {
                                SavePOITypesList(poiTypes, stream);
                            }
                        }
                    }
                }
                catch
                {

                }
            }

        }

        /// <summary>
        /// Copies the named parameters from one alert onto every other alert in Alerts, with
        /// identity compared by reference so the source itself is skipped. Repeated names in the
        /// parameter list collapse in the HashSet. It does not take the lock, and Alerts must be
        /// non-null.
        /// </summary>
        public void ApplyAlertsParameters(Alert from, IList<string> parameters, bool toAllProps)
        {
            if (from != null && parameters != null)
            {
                var parametersSet = new HashSet<string>(parameters);

                foreach (var alert in Alerts)
                {
                    if (alert != from)
                    {
                        alert.CopyFrom(from, parametersSet, toAllProps);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Classifies each speedtrap in place. Status, HideOnMap, Alert and Violations are set from
        /// the alert that lists its type code and from its POI type, and each enabled trap
        /// increments its source's ActiveSpeedtraps. Nothing here resets those counters, so calling
        /// this twice on the same traps counts them twice. It returns quietly when the input,
        /// Alerts or POITypes is null.
        /// </summary>
        public void AssignRadarTypes(IList<Speedtrap> speedtraps)
        {
            if (speedtraps == null || Alerts == null || POITypes == null)
                return;

            // Maps every code to its alert once, so each trap's lookup is one dictionary access.
            // An indexer assignment lets a later alert replace an earlier one on a shared code,
            // and alerts with null Codes contribute nothing.
            Dictionary<int, Alert> allCodes = new Dictionary<int, Alert>();

            {
                Alert alert;
                POIType poiType;

                foreach (Alert a in Alerts)
                {
                    if (a.Codes != null)
                        foreach (int c in a.Codes)
                        {
                            allCodes[c] = a;
                        }
                }

                for (int i = 0; i < speedtraps.Count; i++)
                {
                    var speedtrap = speedtraps[i];
                    // A type of 0 is replaced by the source's default, and that value is stored
                    // back on the trap before any lookup.
                    if (speedtrap.SpeedtrapType == 0)
                        speedtrap.SpeedtrapType = speedtrap.Source.DefaultRadarType;

                    if (!POITypes.TryGetValue(speedtrap.SpeedtrapType, out poiType))
                        poiType = null;

                    // With a matching alert, the trap is enabled only when the alert is active and
                    // its type, if known, is not disabled. A disabled type under an active alert
                    // is still reported as DisabledByAlert, not DisabledByType.
                    if (allCodes.TryGetValue(speedtrap.SpeedtrapType, out alert))
                    {
                        speedtrap.Alert = alert;
                        if (alert.Active)
                        {
                            if (poiType == null || !poiType.Disabled)
                            {
                                speedtrap.Source.ActiveSpeedtraps++;
                                speedtrap.Status = SpeedtrapStatus.Enabled;
                            }
                            else
                                speedtrap.Status = SpeedtrapStatus.DisabledByAlert;
                        }
                        else
                            speedtrap.Status = SpeedtrapStatus.DisabledByAlert;

                        // The trap is hidden when either the alert or its POI type asks for it.
                        speedtrap.HideOnMap = alert.HideOnMap;

                        if (poiType != null)
                            speedtrap.HideOnMap |= poiType.HideOnMap;
                    }
                    else if (poiType != null)
                    {
                        // No alert covers this code, so the POI type alone decides, and a disabled
                        // type gives DisabledByType.
                        if (!poiType.Disabled)
                        {
                            speedtrap.Source.ActiveSpeedtraps++;
                            speedtrap.Status = SpeedtrapStatus.Enabled;
                        }
                        else
                        {
                            speedtrap.Status = SpeedtrapStatus.DisabledByType;
                        }
                        speedtrap.HideOnMap = poiType.HideOnMap;
                    }
                    else
                    {
                        // A code with neither an alert nor a POI type is still shown and counted
                        // as enabled.
                        speedtrap.Source.ActiveSpeedtraps++;
                        speedtrap.Status = SpeedtrapStatus.Enabled;
                        speedtrap.HideOnMap = false;
                    }

                    // Without a type of its own, the trap's violations are combined from the
                    // alert's codes. For example, with alert codes 1 and 192 and no type 192, the
                    // trap gets type 1's violations. With no alert either, it gets Speed alone.
                    if (poiType == null)
                    {
                        if (speedtrap.Alert != null && speedtrap.Alert.Codes != null)
                        {
                            foreach (int c in speedtrap.Alert.Codes)
                            {
                                // The combination uses |= on the trap's existing value, so bits
                                // already set on the trap are kept.
                                if (POITypes.TryGetValue(c, out poiType))
                                    speedtrap.Violations |= poiType.Violations;
                            }
                        }
                        else
                            speedtrap.Violations = (uint)ViolationType.Speed;
                    }
                    else
                    {
                        speedtrap.Violations = poiType.Violations;
                    }
                }//for
            }
        }

        /// <summary>
        /// Marks a realtime report as a mobile radar (code 100400) when the first alert covering
        /// that code is active or, failing that, when type 100400 exists and is enabled. Alert may
        /// end up null in the second case. Status and the source counts are left unchanged, and
        /// Alerts and POITypes must be non-null.
        /// </summary>
        public bool AssignRealtimeMobileType(Speedtrap speedtrap)
        {
            bool assigned = false;
            if (speedtrap != null)
            {
                Alert alert;
                POIType poiType;

                alert = Alerts.FirstOrDefault(a => a.Codes != null && a.Codes.Contains(100400));

                if ((alert != null && alert.Active) || (POITypes.TryGetValue(100400, out poiType) && !poiType.Disabled))
                {
                    speedtrap.SpeedtrapType = 100400;
                    speedtrap.Alert = alert;
                    // Only the speed bit is set, whatever violations type 100400 carries.
                    speedtrap.Violations = (uint)ViolationType.Speed;
                    assigned = true;
                }
            }

            return assigned;
        }

        /// <summary>
        /// Inserts by priority. FindLastIndex finds the last alert whose priority is at least the new
        /// one's, and the new alert goes in right after it; its index is returned. If no alert
        /// qualifies, the new alert goes to the front and 0 is returned.
        /// </summary>
        public int AddAlert(Alert alert)
        {
            int index;

            lock (_LockObject)
            {
                // Priorities are compared as enum values. For example, with list priorities 3, 2,
                // 1 and a new alert of 2, the last match is at index 1, so the alert is inserted
                // at 2 and 2 is returned.
                index = Alerts.FindLastIndex(a => a.Priority >= alert.Priority);
                if (index < 0)
                {
                    if (Alerts.Count > 0)
                        Alerts.Insert(0, alert);
                    else
                        Alerts.Add(alert);
                    index = 0;
                }
                else if (++index == Alerts.Count)
                    Alerts.Add(alert);
                else
                    Alerts.Insert(index, alert);

            }
            return index;
        }

        public void RemoveAlert(Guid id)
        {
            lock (_LockObject)
            {
                // Removes every alert with this Id, and an unknown Id leaves the list unchanged.
                Alerts.RemoveAll(a => a.Id == id);
            }
        }

        /// <summary>
        /// Copies the window type and both orientation positions from the given alert to every
        /// alert in the list, including the given one if it is in the list.
        /// </summary>
        public void ApplyPopupWindow(Alert alert)
        {
            lock (_LockObject)
            {
                Alerts.ForEach(a =>
                    {
                        a.PopupWindowType = alert.PopupWindowType;
                        a.WindowPositionLandscape = alert.WindowPositionLandscape;
                        a.WindowPositionPortrait = alert.WindowPositionPortrait;
                    });
            }
        }

        /// <summary>
        /// Empties both collections but keeps them non-null. LoadPOITypes and LoadAlertsList return
        /// early on non-null values, so they won't reload after this until the properties are set
        /// to null.
        /// </summary>
        public void ResetState()
        {
            if (POITypes != null)
                POITypes.Clear();

            if (Alerts != null)
                Alerts.Clear();
        }

        /// <summary>
        /// Prefers the assigned alert's name, then the name of the trap's own type. It falls back
        /// to type 1's name, which throws KeyNotFoundException when POITypes has no code 1.
        /// </summary>
        public string SpeedtrapName(Speedtrap speedtrap)
        {
            if (speedtrap == null)
                return null;

            if (speedtrap.Alert != null)
                return speedtrap.Alert.Name;
            else
            {
                POIType poitype;
                if (POITypes.TryGetValue(speedtrap.SpeedtrapType, out poitype))
                    return poitype.Name;
                else
                    return POITypes[1].Name;
            }
        }

        /// <summary>
        /// Returns the type's violation bits, or 0 for a code with no POI type.
        /// </summary>
        public uint Violations(int code)
        {
            POIType p;
            if (POITypes.TryGetValue(code, out p))
                return p.Violations;

            return 0u;
        }

        /// <summary>
        /// Bits stored on the trap take precedence over its type's bits, and either set is masked.
        /// For example, stored violations of 6 with a mask of 2 give 2. A zero stored value falls
        /// back to the type, and an unknown type gives 0.
        /// </summary>
        public uint Violations(Speedtrap speedtrap, ViolationType mask)
        {
            if (speedtrap.Violations != 0)
                return speedtrap.Violations & (uint)mask;
            POIType p;
            if (POITypes.TryGetValue(speedtrap.SpeedtrapType, out p))
                return p.Violations & (uint)mask;

            return 0u;
        }

        /// <summary>
        /// A trap with no violation bits counts as unknown and returns true. Otherwise the result
        /// depends on the speed bit alone, and a null trap returns false.
        /// </summary>
        public bool ViolationSpeedOrUnknown(Speedtrap speedtrap)
        {
            if (speedtrap == null)
                return false;
            return (speedtrap.Violations == 0 ||
                   ((speedtrap.Violations & (uint)ViolationType.Speed) != 0));
        }

        #endregion
    }
}
