using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using BraveRia.Spherical.Grid;
using BraveRia.SpeedtrapAlert.Speedtraps;

namespace BraveRia.SpeedtrapAlert.RadarSources
{
	/// <summary>
	/// The readers of the database formats. Coordinates are degrees with a decimal point; a line or
	/// element that does not parse is skipped. A record without a type or speed limit gets the
	/// source's DefaultRadarType and DefaultSpeedLimit.
	/// </summary>
	public partial class RadarSource
	{
		// Garmin POI Loader names carry the speed after '@', e.g. "Camera@50"
		protected static readonly Regex SpeedInName = new Regex(@"@\s*(\d+)");

		/// <summary>
		/// Realtime answers are JSON records; DefinedBySourceType means IGO8 text for the other
		/// types.
		/// </summary>
		public List<Speedtrap> ReadSpeedtraps(string text)
		{
			var list = new List<Speedtrap>();
			if (SourceType == RadarSourceType.RealtimeVer1)
				ReadJson(text, list);
			else if (DBFormat == RadarSourceFormat.GarminCSV || DBFormat == RadarSourceFormat.TomtomOv2)
				ReadCsv(text, list);
			else if (DBFormat == RadarSourceFormat.Gpx || DBFormat == RadarSourceFormat.Kml)
				ReadXml(text, list);
			else
				ReadIgo8(text, list);
			foreach (var sp in list)
			{
				sp.Source = this;
				if (sp.SpeedtrapType == 0)
					sp.SpeedtrapType = DefaultRadarType;
				if (sp.SpeedLimit <= 0)
					sp.SpeedLimit = DefaultSpeedLimit;
			}
			return list;
		}

		/// <summary>
		/// IGO8 speedcam text: "X,Y,TYPE,SPEED,DIRTYPE,DIRECTION" (longitude, latitude, type code,
		/// km/h, 0 any / 1 one / 2 both directions, degrees), a header line first.
		/// </summary>
		protected void ReadIgo8(string text, List<Speedtrap> list)
		{
			foreach (string line in text.Split('\n'))
			{
				string[] f = line.Split(',');
				Add(list, f[0], f.Length > 1 ? f[1] : null, (int)Number(f, 2), Number(f, 3), (int)Number(f, 4), Number(f, 5), null);
			}
		}

		/// <summary>
		/// Garmin CSV and the text BinaryOV2toString makes of TomTom OV2: longitude, latitude,
		/// "name" (fields may be quoted).
		/// </summary>
		protected void ReadCsv(string text, List<Speedtrap> list)
		{
			foreach (string line in text.Split('\n'))
			{
				var f = new List<string>();
				bool quoted = false;
				int start = 0;
				for (int i = 0; i <= line.Length; i++)
					if (i == line.Length || (line[i] == ',' && !quoted))
					{
						f.Add(line.Substring(start, i - start).Trim().Trim('"'));
						start = i + 1;
					}
					else if (line[i] == '"')
						quoted = !quoted;
				string name = f.Count > 2 ? f[2] : null;
				Add(list, f[0], f.Count > 1 ? f[1] : null, 0, SpeedOf(name), 0, 0, name);
			}
		}

		/// <summary>
		/// GPX waypoints (wpt lat/lon, name, type) and KML placemarks (Point coordinates
		/// "lon,lat[,alt]", name).
		/// </summary>
		protected void ReadXml(string text, List<Speedtrap> list)
		{
			foreach (XElement e in XDocument.Parse(text).Descendants())
			{
				string name = Child(e, "name");
				if (e.Name.LocalName == "wpt")
					Add(list, (string)e.Attribute("lon"), (string)e.Attribute("lat"), (int)Number(new[] { Child(e, "type") }, 0), SpeedOf(name), 0, 0, name);
				else if (e.Name.LocalName == "Placemark")
				{
					string[] c = (Child(e.Elements().FirstOrDefault(x => x.Name.LocalName == "Point"), "coordinates") ?? "").Split(',');
					Add(list, c[0], c.Length > 1 ? c[1] : null, 0, SpeedOf(name), 0, 0, name);
				}
			}
		}

		/// <summary>
		/// Every top-level JSON object of the text (an array of records or records one by one) is a
		/// record for Speedtrap.FromJSON.
		/// </summary>
		protected void ReadJson(string text, List<Speedtrap> list)
		{
			int depth = 0, start = 0;
			bool inString = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (inString)
				{
					if (c == '\\')
						i++;
					else if (c == '"')
						inString = false;
				}
				else if (c == '"')
					inString = true;
				else if (c == '{' && depth++ == 0)
					start = i;
				else if (c == '}' && depth > 0 && --depth == 0)
				{
					Speedtrap sp = Speedtrap.FromJSON(text.Substring(start, i - start + 1));
					if (sp != null)
						list.Add(sp);
				}
			}
		}

		protected static string Child(XElement e, string name)
		{
			return e?.Elements().FirstOrDefault(x => x.Name.LocalName == name)?.Value.Trim();
		}

		protected static double Number(string[] fields, int index)
		{
			return index < fields.Length && double.TryParse(fields[index], NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
		}

		protected static double SpeedOf(string name)
		{
			Match m = name == null ? Match.Empty : SpeedInName.Match(name);
			return m.Success ? double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
		}

		protected static void Add(List<Speedtrap> list, string lon, string lat, int type, double speed, int dirType, double direction, string description)
		{
			if (!double.TryParse(lon, NumberStyles.Float, CultureInfo.InvariantCulture, out double x) || !double.TryParse(lat, NumberStyles.Float, CultureInfo.InvariantCulture, out double y)
				|| Math.Abs(x) > 180 || Math.Abs(y) > 90)
				return;
			var sp = new Speedtrap() { Longitude = x, Latitude = y, SpeedtrapType = type, SpeedLimit = speed, DirType = dirType, Direction = direction, Description = description };
			sp.QuadKey = SphereGridHelper.BuildQuadKey(sp, Speedtrap.QUADKEY_DEPTH);
			list.Add(sp);
		}
	}
}
