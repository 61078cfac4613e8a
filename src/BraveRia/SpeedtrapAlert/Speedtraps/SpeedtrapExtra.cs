/*
 * Holds extended attributes of a speed trap, plus a timetable of items that override its activity
 * flag or speed limit for given periods. The dictionary constructor reads loosely typed key/value
 * data. It checks ranges, leaves -1 sentinels for anything missing or rejected, and turns each key
 * starting with Schedule_ into a schedule item through CreateFromString. FindSchedule returns the
 * first item whose time window covers a given moment for a given property; Workdays and Holidays
 * items depend on the shared static IsWorkday callback. SplitGeometry cuts the decoded polyline at
 * a point into a forward part and a reversed rear part.
 */
using System;
using System.Collections.Generic;
using BraveRia.Spherical;

namespace BraveRia.SpeedtrapAlert.Speedtraps
{
    /// <summary>
    /// One timetable entry. Period says how the window starting at TimeStart's time of day repeats,
    /// and Duration says how long it lasts. PropertyIntValue carries the activity flag and
    /// PropertyDoubleValue carries the speed limit.
    /// </summary>
    public class SpeedtrapScheduleItem
    {
        public Periods Period { get; set; }
        public PropertyCodes PropertyCode { get; set; }
        public DateTime TimeStart { get; set; }
        /// <summary>
        /// Inclusive end of the window. Example: TimeStart at 20:00 with a 4 hour Duration ends
        /// exactly at midnight, so one second is taken off and 23:59:59 of the start day is
        /// returned.
        /// </summary>
        public DateTime TimeUntil
        {
            get
            {
                DateTime timeEnd = TimeStart.Add(Duration);
                if (timeEnd.TimeOfDay == new TimeSpan(0, 0, 0))
                    timeEnd = timeEnd.Subtract(new TimeSpan(0, 0, 1)); //00:00:00 means infinity until end-of-day (Weekly, Workdays and Holidays).
                return timeEnd;
            }
        }
        public TimeSpan Duration { get; set; }
        public double PropertyDoubleValue { get; set; } = 0;
        public int PropertyIntValue { get; set; } = 0;
        /// <summary>
        /// Fixed size of one schedule item; SpeedtrapExtra.BinaryRecordSize multiplies it by the
        /// number of items.
        /// </summary>
        public static int BinaryRecordSize => 36;

        /// <summary>
        /// Shared by all instances and called by FindSchedule for Workdays and Holidays items, so
        /// it must be assigned before such items are looked up.
        /// </summary>
        public static WorkdayOrHoliday IsWorkday;

        /// <summary>
        /// Parses "period;start;hours;property;value". It returns null on null or empty text, a
        /// field count other than five, an unknown period or property, or a start, duration or
        /// speed limit that fails to convert.
        /// </summary>
        public static SpeedtrapScheduleItem CreateFromString(string text)
        {
            if (String.IsNullOrEmpty(text))
                return null;

            var splited = text.Split(';');
            // Any other field count falls through to the final return null.
            if (splited.Length == 5)
            {
                Periods period;
                switch (splited[0].Trim().ToLower())
                {
                    case "daily": period = Periods.Daily; break;
                    case "weekly": period = Periods.Weekly; break;
                    case "workdays": period = Periods.Workdays; break;
                    case "holidays": period = Periods.Holidays; break;
                    default: period = Periods.None; break;
                }

                var nfi = new System.Globalization.NumberFormatInfo(); //to parse 0.6 format
                var dfi = new System.Globalization.DateTimeFormatInfo(); //ru-RU uses dd.mm.yyyy format of dates
                DateTime startTime;
                TimeSpan duration;
                try
                {
                    startTime = Convert.ToDateTime(splited[1], dfi);
                    // The third field is a whole number of hours, since the TimeSpan arguments are
                    // days, hours, minutes and seconds; "8" gives an 8 hour window.
                    duration = new TimeSpan(0, Convert.ToInt32(splited[2], nfi), 0, 0);
                }
                catch { return null; }

                PropertyCodes property;
                switch (splited[3].Trim().ToLower())
                {
                    case "active": property = PropertyCodes.Activity; break;
                    case "speedlimit": property = PropertyCodes.SpeedLimit; break;
                    default: property = PropertyCodes.None; break;
                }

                double dval = 0;
                int ival = 0;
                splited[4] = splited[4].Trim();
                switch (property)
                {
                    case PropertyCodes.Activity:
                        // The value is trimmed but not lowercased, so only exactly "0" or "false"
                        // clear the flag; "False" or "off" set it to 1.
                        if ((splited[4] != "0") & (splited[4] != "false"))
                            ival = 1;
                        break;
                    case PropertyCodes.SpeedLimit:
                        // Only integer text is accepted even though the result is stored as a
                        // double; a negative limit such as "-5" is clamped to 0 below.
                        try { dval = Convert.ToInt32(splited[4]); }
                        catch { return null; }
                        if (dval < 0) dval = 0;
                        break;
                }

                // Rejection waits until here, so an unknown period or property still goes through
                // the value parsing above before null is returned.
                if ((period != Periods.None) & (property != PropertyCodes.None))
                    return new SpeedtrapScheduleItem { Period = period, PropertyCode = property, TimeStart = startTime, Duration = duration, PropertyDoubleValue = dval, PropertyIntValue = ival };
            }

            return null;
        }

    }

    /// <summary>
    /// The numeric fields use -1 to mean unset. Angles are stored in radians, while the Direction
    /// and SecondDirection properties expose the same values in degrees.
    /// </summary>
    public class SpeedtrapExtra
    {
        private const int GUID_SIZE = 16;

        public double Dir { get; set; } //radians
        public int DirType { get; set; }
        public double Direction { get { return Dir * 180 / Math.PI; } set { Dir = value * Math.PI / 180; } } //degrees
        public double Speed2 { get; set; }
        public double HalfWidth { get; set; }
        public double Offset { get; set; }
        public double Range { get; set; }
        public double Sector { get; set; } //radians
        public double SecondDir { get; set; } //radians
        public double Margin { get; set; }
        public double SecondDirection { get { return SecondDir * 180 / Math.PI; } set { SecondDir = value * Math.PI / 180; } } //degrees
        public double SectionLength { get; set; }
        public double SectionsChainLength { get; set; }
        public UInt32 Flags { get; set; }
        public Guid PairSpeedtrap { get; set; }
        public int RearFacing { get; set; }
        public int SecondaryTrack { get; set; }
        public UInt32 Violations { get; set; }
        public Int64 OSMWayId { get; set; }
        public int DeviceId { get; set; }
        public string DeviceModel { get; set; }
        public const string PROPERTY_NAME_ACTIVITY = "active";
        public const string PROPERTY_NAME_SPEEDLIMIT = "speedlimit";
        public List<SpeedtrapScheduleItem> Schedule { get; set; }

        public int GeometryType { get; set; }
        /// <summary>
        /// Byte length of the binary form: 140 fixed bytes, two bytes per DeviceModel character, 4
        /// more bytes, and 36 per schedule item. Example: a 5 character model and 2 items give 140
        /// + 10 + 4 + 72 = 226.
        /// </summary>
        public int BinaryRecordSize => 140 + (String.IsNullOrEmpty(DeviceModel) ? 0 : DeviceModel.Length * 2) + 4 + (Schedule == null ? 0 : Schedule.Count * SpeedtrapScheduleItem.BinaryRecordSize);
        public List<GeoCoordinate> Geometry { get; set; }
        public List<GeoCoordinate> GeometryFromRearSide { get; set; }
        public PolylineTestResult GeometryTestResult { get; set; }

        /// <summary>
        /// Every field starts at its unset value: -1 for the measurements, 0 or Guid.Empty for the
        /// rest, and null for the lists and the model.
        /// </summary>
        public SpeedtrapExtra()
        {
            Dir = -1;
            DirType = -1;
            Speed2 = -1;
            HalfWidth = -1;
            Offset = 0;
            Range = -1;
            Sector = -1;
            SecondDir = -1;
            SectionLength = -1;
            SectionsChainLength = -1;
            Margin = -1;
            Flags = 0;
            PairSpeedtrap = Guid.Empty;
            Schedule = null;
            Violations = 0;
            RearFacing = 0;
            SecondaryTrack = 0;
            OSMWayId = 0;
            DeviceId = 0;
            DeviceModel = null;
            GeometryType = 0;
            Geometry = null;
        }
        /// <summary>
        /// Starts from the same defaults as the parameterless constructor, so keys that are absent
        /// or rejected keep them; a null dictionary leaves the object in that default state.
        /// </summary>
        public SpeedtrapExtra(Dictionary<string, object> data)
        {
            Dir = -1;
            DirType = -1;
            Speed2 = -1;
            HalfWidth = -1;
            Offset = 0;
            Range = -1;
            Sector = -1;
            SecondDir = -1;
            SectionLength = -1;
            SectionsChainLength = -1;
            Margin = -1;
            Flags = 0;
            PairSpeedtrap = Guid.Empty;
            RearFacing = 0;
            SecondaryTrack = 0;
            Violations = 0;
            Schedule = null;
            OSMWayId = 0;
            DeviceId = 0;
            DeviceModel = null;
            GeometryType = 0;
            Geometry = null;
            if (data != null)
            {
                List<SpeedtrapScheduleItem> schedule = null;
                foreach (var kvp in data)
                {
                    // Each key converts inside its own try, so a bad or null value drops only that
                    // key and the remaining keys are still read.
                    try
                    {
                        int i;
                        double x;
                        switch (kvp.Key)
                        {
                            case "Dir":
                                x = Convert.ToDouble(kvp.Value);
                                // Angles come in degrees and are kept only in [0, 360), then
                                // stored as radians; 90 becomes about 1.5708.
                                if ((x >= 0) && (x < 360))
                                    Dir = x * Math.PI / 180;
                                break;
                            case "DirType":
                                i = Convert.ToInt32(kvp.Value);
                                if ((i >= 0) && (i <= 2))
                                    DirType = i;
                                break;
                            case "Width":
                                x = Convert.ToDouble(kvp.Value);
                                if (x > 0)
                                    HalfWidth = x;
                                break;
                            case "Offset":
                                Offset = Convert.ToDouble(kvp.Value);
                                break;
                            case "Range":
                                x = Convert.ToDouble(kvp.Value);
                                if (x > 0)
                                    Range = x;
                                break;
                            case "Sector":
                                x = Convert.ToDouble(kvp.Value);
                                // Sector must lie strictly between 0 and 180 degrees, otherwise it
                                // stays -1.
                                if ((x > 0) && (x < 180))
                                    Sector = x * Math.PI / 180;
                                break;
                            case "Dir2":
                                x = Convert.ToDouble(kvp.Value);
                                if ((x >= 0) && (x < 360))
                                    SecondDir = x * Math.PI / 180;
                                break;
                            case "Speed2":
                                x = Convert.ToDouble(kvp.Value);
                                if (x > 0)
                                    Speed2 = x;
                                break;
                            case "Section":
                            case "SectionLength":
                                x = Convert.ToDouble(kvp.Value);
                                if (x > 0)
                                    SectionLength = x;
                                break;
                            case "Margin":
                                x = Convert.ToDouble(kvp.Value);
                                if (x > 0)
                                    Margin = x;
                                break;
                            case "Scf":
                                Flags = Convert.ToUInt32(kvp.Value);
                                break;
                            case "Pair":
                                var s = kvp.Value.ToString();
                                // A value that is not a valid GUID but ends in "0000" is retried
                                // without those four characters.
                                if (Guid.TryParse(s, out Guid g))
                                    PairSpeedtrap = g;
                                else if (s.EndsWith("0000"))
                                    if (Guid.TryParse(s.Substring(0, s.Length - 4), out g))
                                        PairSpeedtrap = g;
                                break;
                            case "Violations":
                                Violations = Convert.ToUInt32(kvp.Value);
                                break;
                            case "RearFacing":
                                RearFacing = Convert.ToInt32(kvp.Value);
                                break;
                            case "SecondaryTrack":
                                SecondaryTrack = Convert.ToInt32(kvp.Value);
                                break;
                            case "Osm":
                                OSMWayId = Convert.ToInt64(kvp.Value);
                                break;
                            case "DeviceId":
                                DeviceId = Convert.ToInt32(kvp.Value);
                                break;
                            case "Device":
                                DeviceModel = kvp.Value.ToString();
                                break;
                            case "GeometryType":
                                GeometryType = Convert.ToInt32(kvp.Value);
                                break;
                            case "Route":
                            case "Geometry":
                                // Both keys decode a Google encoded polyline, so whichever of them
                                // is enumerated later replaces the earlier geometry.
                                Geometry = SphericalExtension.DecodeGooglePolyline<GeoCoordinate>(kvp.Value.ToString());
                                break;
                            default:
                                // Any key with this prefix adds an item, whatever follows the
                                // prefix; text that CreateFromString rejects is skipped without
                                // error.
                                if (kvp.Key.StartsWith("Schedule_"))
                                {
                                    var t = SpeedtrapScheduleItem.CreateFromString(kvp.Value.ToString());
                                    if (t != null)
                                    {
                                        if (schedule == null)
                                            schedule = new List<SpeedtrapScheduleItem>();
                                        schedule.Add(t);
                                    }
                                }
                                break;
                        }
                    }
                    catch { }
                }
                // Schedule stays null rather than an empty list when no schedule key yielded a
                // valid item.
                Schedule = schedule;
            }
        }
        /// <summary>
        /// Scans Schedule in list order and returns the first matching item, or null when none
        /// matches. An item qualifies only if it has the requested property and its TimeStart, date
        /// included, is not after the query time.
        /// </summary>
        public SpeedtrapScheduleItem FindSchedule(DateTime time, PropertyCodes property)
        {
            SpeedtrapScheduleItem result = null;
            DayOfWeek dow = time.DayOfWeek;

            if (Schedule != null)
                for (int i = 0, iLoopTo = Schedule.Count - 1; i <= iLoopTo; i++)
                    if ((Schedule[i] != null) && (Schedule[i].PropertyCode == property) && (Schedule[i].TimeStart <= time))
                        switch (Schedule[i].Period)
                        {
                            case Periods.Daily:
                                // Daily windows are anchored on the query's own date and do not
                                // reach back to the previous day. Example: start 22:00 for 4 hours
                                // matches 23:30, but not 01:00 on the following day.
                                var t = time.Date;
                                t += Schedule[i].TimeStart.TimeOfDay;

                                if ((time >= t) & (time < t.Add(Schedule[i].Duration)))
                                    return Schedule[i];
                                break;
                            case Periods.Weekly:
                                t = Schedule[i].TimeStart;
                                // A weekly item matches only if the query day equals the weekday
                                // of TimeStart or of TimeStart + Duration; the time window is then
                                // checked from TimeStart's weekday in the query's week.
                                if (t.DayOfWeek != dow)
                                    if (t.Add(Schedule[i].Duration).DayOfWeek != dow)
                                        break;
                                // Steps back 0 to 6 days to the latest date with TimeStart's
                                // weekday. Example: start Monday 20:00 for 6 hours, queried
                                // Tuesday 01:00: the end falls on Tuesday so the weekday check
                                // passes, (2 - 1 + 7) % 7 = 1 gives Monday 20:00, and 01:00 falls
                                // before Tuesday 02:00, so it matches.
                                t = time.Date.AddDays(-(((int)dow - (int)t.DayOfWeek + 7) % 7));
                                t += Schedule[i].TimeStart.TimeOfDay;

                                if ((time >= t) & (time < t.Add(Schedule[i].Duration)))
                                    return Schedule[i];
                                break;
                            case Periods.Workdays:
                                // The workday test uses the query moment; the window itself is
                                // anchored on the query date as with Daily.
                                if ((SpeedtrapScheduleItem.IsWorkday(time)))
                                {
                                    t = time.Date;
                                    t += Schedule[i].TimeStart.TimeOfDay;

                                    if ((time >= t) & (time < t.Add(Schedule[i].Duration)))
                                        return Schedule[i];
                                }
                                break;
                            case Periods.Holidays:
                                // Holidays is the exact complement of Workdays, so both depend on
                                // the same callback.
                                if ((!SpeedtrapScheduleItem.IsWorkday(time)))
                                {
                                    t = time.Date;
                                    t += Schedule[i].TimeStart.TimeOfDay;

                                    if ((time >= t) & (time < t.Add(Schedule[i].Duration)))
                                        return Schedule[i];
                                }
                                break;
                        }

            // Only reached when nothing matched, because matches return inside the loop, so the
            // value is always null here.
            return result;
        }
        /// <summary>
        /// Runs only while GeometryFromRearSide is still null, so a second call does nothing.
        /// Geometry is shortened in place.
        /// </summary>
        public void SplitGeometry(IGeoCoordinate point)
        {
            if ((GeometryFromRearSide == null) && (Geometry != null) && point != null)
            {
                var location = new GeoCoordinate(point);
                var tr = location.TestPolyline(Geometry);
                if (tr != null)
                {
                    // Example: 5 points p0 to p4 with SectionIndex 1 give 3 trailing points. The
                    // rear list becomes p4, p3, p2 and then the location, and Geometry becomes p0,
                    // p1 and then the location, so both parts end at the split point.
                    var nGeometryFromRearSide = Geometry.Count - tr.SectionIndex - 1;
                    GeometryFromRearSide = new List<GeoCoordinate>(nGeometryFromRearSide + 1);
                    for (var i = Geometry.Count - 1; i > tr.SectionIndex; i--)
                        GeometryFromRearSide.Add(Geometry[i]);
                    GeometryFromRearSide.Add(location);
                    // Removal comes after the copy above, because the copy reads the trailing
                    // points that this removes.
                    Geometry.RemoveRange(tr.SectionIndex + 1, nGeometryFromRearSide);
                    Geometry.Add(location);
                }
            }
        }
        /// <summary>
        /// Returns true for a null or empty dictionary, or when every key is one of the eleven
        /// listed names. It returns false as soon as any other key appears, meaning the data
        /// carries fields that the dictionary constructor may read.
        /// </summary>
        public static bool NoExtraFields(Dictionary<string, object> data)
        {
            if (data != null)
                foreach (var s in data.Keys)
                    if ((s != "Modified") && (s != "Life") && (s != "Likes") && (s != "Dislikes") && (s != "Reliability") && (s != "Description") && (s != "SpeakDescription") && (s != "Zone") && (s != "Own") && (s != "Type") && (s != "Private"))
                        return false;
            return true;
        }
    }
}
