/*
 * Describes one kind of point of interest as a bindable view model: its name, map icon, colour,
 * flag bits and the violations it causes. An instance is built from fixed defaults, from a type
 * code (icon and colour come from the static lookup tables), from an XML element, or as a copy of
 * another instance. ToXml writes the same child-element layout that the XML constructor reads
 * back. Every constructor that takes or parses a code ORs average-speed flags into Parameters for
 * some section codes. The static POITypeName reads the shared POITypeNames table, which must be
 * assigned first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using System.Linq;
using BraveRia.Mvvm;
using Android.Content;

namespace BraveRia.SpeedtrapAlert.POI
{
	public class POIType : ViewModelBase
	{
		/// <summary>
		/// Maps a type code to names keyed by language tag. POITypeName reads it with no null
		/// check, so it must be assigned before that call.
		/// </summary>
		public static Dictionary<int, Dictionary<string, string>> POITypeNames;
		public static string HiddenOnMapLabel;

		#region Properties

		/// <summary>
		/// The copy constructor and CopyFrom write this and the other protected backing fields
		/// directly, which bypasses the change check in the setters.
		/// </summary>
		protected string _Name;
		/// <summary>
		/// POIType name
		/// </summary>
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				// The equality check means bound views are only notified on a real change, so
				// setting the same name again raises nothing.
				if (value != _Name)
				{
					_Name = value;
					NotifyPropertyChanged("Name");
				}
			}
		}

		protected int _IconIndex;
		/// <summary>
		/// Map icon index
		/// </summary>
		public int IconIndex
		{
			get
			{
				return _IconIndex;
			}
			set
			{
				if (value != _IconIndex)
				{
					_IconIndex = value;
					NotifyPropertyChanged("IconIndex");
				}
			}
		}

		protected uint _ColorArgb;
		/// <summary>
		/// Map icon color in ARGB format
		/// </summary>
		public uint ColorArgb
		{
			get
			{
				return _ColorArgb;
			}
			set
			{
				if (value != _ColorArgb)
				{
					_ColorArgb = value;
					NotifyPropertyChanged("ColorArgb");
				}
			}
		}

		protected bool _HideOnMap;
		/// <summary>
		/// Type code
		/// </summary>
		public int Code { get; set; }

		/// <summary>
		/// Special parameters for proper POI threating
		/// </summary>
		public uint Parameters { get; set; }

		/// <summary>
		/// Violations that are inducted by speedtrap of the current type
		/// </summary>
		public uint Violations { get; set; }

		/// <summary>
		/// Plain auto-properties with no change notification, unlike Name or HideOnMap, so bindings
		/// do not refresh when these two are set.
		/// </summary>
		public bool Hidden { get; set; }
		public bool Disabled { get; set; }

		/// <summary>
		/// POIs of the current type are not displayed on map
		/// </summary>
		public bool HideOnMap
		{
			get
			{
				return _HideOnMap;
			}
			set
			{
				if (value != _HideOnMap)
				{
					_HideOnMap = value;
					NotifyPropertyChanged("HideOnMap");
				}
			}
		}

		/// <summary>
		/// Backed by the Realtime bit of Parameters, but an Eraser type is never realtime. The
		/// getter returns false for Eraser even if the bit is set. The setter clears the bit when
		/// given false, and also when given true on an Eraser. Example: on a non-Eraser with
		/// Parameters 0, setting true makes the bit set; on an Eraser the same call leaves it
		/// cleared.
		/// </summary>
		public bool AllowedAsRealtime
		{
			get
			{
				return Code != (int)POITypeCode.Eraser && (Parameters & (uint)POIParameters.Realtime) != 0;
			}
			set
			{
				if (value && Code != (int)POITypeCode.Eraser)
				{
					Parameters |= (uint)POIParameters.Realtime;
				}
				else
				{
					Parameters &= ~(uint)POIParameters.Realtime;
				}
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Fallback values only. The colour equals the one POITypeDefaultColor returns for
		/// unmatched codes, while the icon index is 0 rather than a table value.
		/// </summary>
		public POIType()
		{
			Code = (int)POITypeCode.NotSpecified;
			Name = null;
			Parameters = 0;
			Violations = 0;
			Hidden = false;
			HideOnMap = false;
			Disabled = false;
			IconIndex = 0;
			ColorArgb = 0xD0D50000;
		}

		/// <summary>
		/// Violations defaults to 2, and the icon and colour are taken from the one-argument
		/// default tables. SectionCamera gets the generic average-speed flag, and the start, mid,
		/// finish and speed-finish section codes get the directed flag.
		/// </summary>
		public POIType(POITypeCode code, string name)
		{
			Code = (int)code;
			Name = name;
			Parameters = 0;
			Violations = 2;
			Hidden = false;
			HideOnMap = false;
			Disabled = false;
			IconIndex = POITypeDefaultIcon((int)code);
			ColorArgb = POITypeDefaultColor((int)code);
			if (code == POITypeCode.SectionCamera)
			{
				Parameters |= (uint)POIParameters.AverageSpeedGeneric;
			}
			if (code == POITypeCode.SectionStart ||
				code == POITypeCode.SectionMid ||
				code == POITypeCode.SectionFinish ||
				code == POITypeCode.SectionSpeedFinish)
			{
				Parameters |= (uint)POIParameters.AverageSpeedDirected;
			}
		}

		/// <summary>
		/// Like the two-argument constructor, but the caller supplies Violations, and
		/// SectionSpeedStart also receives the directed average-speed flag.
		/// </summary>
		public POIType(POITypeCode code, string name, uint violation)
		{
			Code = (int)code;
			Name = name;
			Parameters = 0;
			Violations = violation;
			Hidden = false;
			HideOnMap = false;
			Disabled = false;
			IconIndex = POITypeDefaultIcon((int)code);
			ColorArgb = POITypeDefaultColor((int)code);
			if (code == POITypeCode.SectionCamera)
			{
				Parameters |= (uint)POIParameters.AverageSpeedGeneric;
			}
			if (code == POITypeCode.SectionStart ||
				code == POITypeCode.SectionMid ||
				code == POITypeCode.SectionFinish ||
				code == POITypeCode.SectionSpeedFinish ||
				code == POITypeCode.SectionSpeedStart)
			{
				Parameters |= (uint)POIParameters.AverageSpeedDirected;
			}
		}

		// Создание нового типа из XML-объекта
		public POIType(XElement xElement)
		{
			// Defaults are set first, so a missing child element or one that fails to parse keeps
			// them.
			Code = (int)POITypeCode.NotSpecified;
			Name = null;
			Parameters = 0;
			Violations = 0;
			Hidden = false;
			Disabled = false;
			IconIndex = 0;
			ColorArgb = 0xD0D50000;

			if (xElement != null)
			{
				// A freshly constructed NumberFormatInfo carries invariant settings, so the hex
				// colour parse does not depend on the device culture.
				var nfi = new NumberFormatInfo();
				int codeValue;
				XAttribute codeAttr = xElement.Attribute("Code");
				// Code is read from an attribute, not a child element. A missing or non-integer
				// value leaves NotSpecified.
				if (codeAttr != null && Int32.TryParse(codeAttr.Value, out codeValue))
				{
					Code = codeValue;
				}

				var elements = xElement.Elements();
				string val;
				int iVal;
				uint uVal;

				// Children are matched by local name, so namespaces are ignored; the comparison is
				// case-sensitive, and with duplicates the first match wins.
				XElement element = elements.FirstOrDefault(x => String.Compare(x.Name.LocalName, "Name") == 0);
				if (element != null)
				{
					Name = element.Value.Trim();
				}
				element = elements.FirstOrDefault(x => String.Compare(x.Name.LocalName, "Parameters") == 0);
				if (element != null)
				{
					val = element.Value.Trim();
					// Text that is non-numeric, negative or beyond the uint range fails TryParse
					// and keeps the default.
					if (UInt32.TryParse(val, out uVal) && uVal >= 0)
					{
						Parameters = uVal;
					}
				}
				element = elements.FirstOrDefault(x => String.Compare(x.Name.LocalName, "Violations") == 0);
				if (element != null)
				{
					val = element.Value.Trim();
					if (UInt32.TryParse(val, out uVal) && uVal >= 0)
					{
						Violations = uVal;
					}
				}
				element = elements.FirstOrDefault(x => String.Compare(x.Name.LocalName, "Hidden") == 0);
				if (element != null)
				{
					val = element.Value.Trim().ToLower();
					// Only "false" or "0" (after trimming and lowercasing) give false; any other
					// text, such as "True", "1" or "yes", gives true.
					Hidden = !(val == "false" || val == "0");
				}
				element = elements.FirstOrDefault(x => String.Compare(x.Name.LocalName, "Disabled") == 0);
				if (element != null)
				{
					val = element.Value.Trim().ToLower();
					Disabled = !(val == "false" || val == "0");
				}
				element = elements.FirstOrDefault(x => String.Compare(x.Name.LocalName, "HideOnMap") == 0);
				if (element != null)
				{
					val = element.Value.Trim().ToLower();
					HideOnMap = !(val == "false" || val == "0");
				}
				element = elements.FirstOrDefault(x => String.Compare(x.Name.LocalName, "IconIndex") == 0);
				if (element != null)
				{
					val = element.Value.Trim();
					if (Int32.TryParse(val, out iVal))
					{
						IconIndex = iVal;
					}
				}
				element = elements.FirstOrDefault(x => String.Compare(x.Name.LocalName, "ColorArgb") == 0);
				if (element != null)
				{
					val = element.Value.Trim();
					// The value is read as bare hex digits, with no "0x" prefix, matching ToXml's
					// {9:X8}. Example: "D0B71C1C" becomes 0xD0B71C1C.
					if (UInt32.TryParse(val, NumberStyles.HexNumber, nfi, out uVal))
					{
						ColorArgb = uVal;
					}
				}
			}

			// The flags are ORed in after parsing, so a stored Parameters value cannot remove them
			// from these section codes.
			if (Code == (int)POITypeCode.SectionCamera)
			{
				Parameters |= (uint)POIParameters.AverageSpeedGeneric;
			}
			if (Code == (int)POITypeCode.SectionStart ||
				Code == (int)POITypeCode.SectionMid ||
				Code == (int)POITypeCode.SectionFinish)
			{
				Parameters |= (uint)POIParameters.AverageSpeedDirected;
			}
		}
		public POIType(POIType poi)
		{
			_Name = poi.Name;
			_IconIndex = poi.IconIndex;
			_ColorArgb = poi.ColorArgb;
			Code = poi.Code;
			Parameters = poi.Parameters;
			Violations = poi.Violations;
			Hidden = poi.Hidden;
			Disabled = poi.Disabled;
			HideOnMap = poi.HideOnMap;
		}
		#endregion

		#region Methods

		/// <summary>
		/// The element name is the runtime type name with any generic arity suffix removed, for
		/// example "Foo`1" becomes "Foo", so a subclass writes its own element name. Booleans are
		/// written as 1 or 0 and the colour as eight uppercase hex digits, which the XML
		/// constructor parses back. The name is wrapped in CDATA.
		/// </summary>
		public string ToXml()
		{
			string typeName = GetType().Name;
			int i0 = typeName.IndexOf('`');
			if (i0 > 0)
			{
				typeName = typeName.Substring(0, i0);
			}
			string xml = String.Format("\t<{0} Code=\"{1}\">\r\n" +
				"\t\t<Name><![CDATA[{2}]]></Name>\r\n" +
				"\t\t<Parameters>{3}</Parameters>\r\n" +
				"\t\t<Violations>{4}</Violations>\r\n" +
				"\t\t<Hidden>{5}</Hidden>\r\n" +
				"\t\t<HideOnMap>{6}</HideOnMap>\r\n" +
				"\t\t<Disabled>{7}</Disabled>\r\n" +
				"\t\t<IconIndex>{8}</IconIndex>\r\n" +
				"\t\t<ColorArgb>{9:X8}</ColorArgb>\r\n" +
				"\t</{0}>",
				typeName, Code, Name, Parameters, Violations, Hidden ? 1 : 0, HideOnMap ? 1 : 0, Disabled ? 1 : 0, IconIndex, ColorArgb);

			return xml;
		}


		/// <summary>
		/// All fields are overwritten. Name, IconIndex and ColorArgb are announced unconditionally
		/// even if unchanged; HideOnMap goes through its setter and is then announced explicitly as
		/// well.
		/// </summary>
		public void CopyFrom(POIType poi)
		{
			_Name = poi.Name;
			_IconIndex = poi.IconIndex;
			_ColorArgb = poi.ColorArgb;
			Code = poi.Code;
			Parameters = poi.Parameters;
			Violations = poi.Violations;
			Hidden = poi.Hidden;
			HideOnMap = poi.HideOnMap;
			Disabled = poi.Disabled;
			NotifyPropertyChanged("Name");
			NotifyPropertyChanged("IconIndex");
			NotifyPropertyChanged("ColorArgb");
			NotifyPropertyChanged("HideOnMap");
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// Left empty, so a data-context change does not alter this object.
		/// </summary>
		public override void OnDataContextChange(int changedValues, IModelDataContext value)
		{
		}
		#endregion
		#region Static methods
		/// <summary>
		/// Lookup order is the exact language tag, then the part before the first hyphen, then
		/// "en", then the empty string. Example: "de-AT" tries "de-AT", then "de", then "en". A tag
		/// that starts with a hyphen skips straight to "en". A code missing from the table returns
		/// "".
		/// </summary>
		public static string POITypeName(int typeCode, string lang)
		{
			Dictionary<string, string> names;
			if (POITypeNames.TryGetValue(typeCode, out names))
			{
				string name;
				if (!names.ContainsKey(lang))
				{
					string lang1;
					int i0 = lang.IndexOf('-');
					if (i0 < 0)
					{
						lang1 = lang;
					}
					else if (i0 > 0)
					{
						lang1 = lang.Substring(0, i0);
					}
					else
					{
						lang1 = "en";
					}
					if (!names.TryGetValue(lang1, out name))
					{
						if (!names.TryGetValue("en", out name))
						{
							name = "";
						}
					}
				}
				else
				{
					// An exact match with an empty name falls back to "en", then to "".
					name = names[lang];
					if (String.IsNullOrEmpty(name) && !names.TryGetValue("en", out name))
						name = "";
				}
				return name;
			}
			return "";
		}

		/// <summary>
		/// Several type codes share one colour; any code not listed, including NotSpecified, gets
		/// the same colour the default constructor uses. Example: 100300 returns 0xD09E9E9E, while
		/// 1 falls through.
		/// </summary>
		public static uint POITypeDefaultColor(int typeCode)
		{
			switch (typeCode)
			{
				case -2:
				case 100300:
				case 100301:
				case 100540:
					return 0xD09E9E9E;
				case 3:
				case 100021:
				case 100030:
				case 100071:
				case 100201:
				case 100220:
				case 100520:
				case 100521:
					return 0xD0B71C1C;
				case 4:
				case 100010:
				case 100011:
				case 100012:
				case 100404:
					return 0xD09C27B0;
				case 5:
				case 100203:
				case 100205:
				case 100206:
				case 100230:
				case 100250:
				case 100400:
				case 100401:
				case 100402:
				case 100403:
				case 100500:
				case 100522:
				case 100523:
					return 0xD0304FFE;
				case 100013:
				case 100014:
				case 100015:
				case 100016:
					return 0xD0FF5722;
				case 100200:
				case 100202:
				case 100204:
				case 100240:
					return 0xD000ACC1;
				case 100501:
				case 100503:
				case 100504:
				case 100505:
				case 100510:
				case 100590:
					return 0xD0546E7A;
				case 100502:
				case 100526:
				case 100600:
				case 100601:
				case 100602:
					return 0xD0F57C00;
				case 100525:
					return 0xD0388E3C;
			}
			return 0xD0D50000;
		}

		/// <summary>
		/// Region-independent icon lookup used by the code-based constructors. Unlisted codes
		/// return 10, and -2 maps to itself.
		/// </summary>
		public static int POITypeDefaultIcon(int typeCode)
		{
			switch (typeCode)
			{
				case -2:
					return -2;
				case 2:
					return 31;
				case 3:
					return 21;
				case 5:
					return 4000;
				case 100013:
					return 2600;
				case 100020:
				case 100021:
					return 200;
				case 100050:
					return 500;
				case 100051:
					return 510;
				case 100060:
					return 13;
				case 100070:
					return 700;
				case 100071:
					return 701;
				case 100200:
					return 2000;
				case 100201:
					return 2010;
				case 100202:
				case 100205:
				case 100240:
					return 2400;
				case 100203:
					return 2030;
				case 100204:
					return 2040;
				case 100206:
					return 2410;
				case 100220:
					return 2200;
				case 100230:
					return 2300;
				case 100250:
					return 2500;
				case 100300:
				case 100301:
					return 3000;
				case 100400:
				case 100402:
				case 100404:
					return 4000;
				case 100401:
					return 4010;
				case 100403:
					return 4030;
				case 100500:
					return 5000;
				case 100501:
					return 5010;
				case 100502:
					return 5020;
				case 100503:
					return 5030;
				case 100504:
					return 5040;
				case 100505:
					return 5050;
				case 100510:
				case 100600:
					return 5100;
				case 100520:
					return 5200;
				case 100521:
					return 5210;
				case 100522:
				case 100523:
					return 5220;
				case 100525:
					return 5250;
				case 100526:
				case 100590:
					return 5260;
				case 100540:
					return 5400;
				case 100601:
					return 6010;
				case 100602:
					return 6020;
			}
			return 10;
		}

		/// <summary>
		/// Codes without a region branch return the same values as the one-argument overload. Codes
		/// with a region branch differ even when no region matches, for example 4 gives 13 here but
		/// 10 in the one-argument overload.
		/// </summary>
		public static int POITypeDefaultIcon(int typeCode, string region)
		{
			bool isFrench = false, isRussian = false, isBritish = false, isItalian = false;
			if (region != null)
			{
				// Matching is exact and case-sensitive, so "fr", "DE" or null leave all four flags
				// false. At most one flag is set.
				switch (region)
				{
					case "FR":
						isFrench = true;
						break;
					case "RU":
						isRussian = true;
						break;
					case "GB":
						isBritish = true;
						break;
					case "IT":
						isItalian = true;
						break;
				}
			}

			switch (typeCode)
			{
				case -2:
					return -2;
				case 1:
				case 100001:
					if (isFrench)
						return 11;
					else if (isItalian)
						return 15;
					else
						return 10;
				case 4:
				case 100010:
				case 100011:
				case 100012:
				case 100014:
				case 100015:
				case 100016:
					// Example: code 4 with region "GB" returns 14, with "RU" returns 10, and with
					// "DE" returns 13.
					if (isFrench)
						return 11;
					else if (isBritish)
						return 14;
					else if (isRussian)
						return 10;
					else if (isItalian)
						return 15;
					else
						return 13;
				case 2:
					return 31;
				case 3:
					return 21;
				case 5:
					return 4000;
				case 100013:
					return 2600;
				case 100020:
				case 100021:
					return 200;
				case 100030:
					if (isFrench)
						return 11;
					else
						return 10;
				case 100040:
					if (isFrench)
						return 11;
					else if (isRussian)
						return 12;
					else if (isBritish)
						return 13;
					else 
						return 10;
				case 100050:
					return 500;
				case 100051:
					return 510;
				case 100060:
					return 13;
				case 100070:
					return 700;
				case 100071:
					return 701;
				case 100200:
					return 2000;
				case 100201:
					return 2010;
				case 100202:
				case 100205:
				case 100240:
					return 2400;
				case 100203:
					return 2030;
				case 100204:
					return 2040;
				case 100206:
					return 2410;
				case 100220:
					if (isFrench)
						return 2201;
					return 2200;
				case 100230:
					if (isRussian)
						return 2302;
					return 2300;
				case 100250:
					return 2500;
				case 100300:
				case 100301:
					if (isFrench)
						return 3001;
					else if (isBritish)
						return 3003;
					return 3000;
				case 100400:
				case 100402:
				case 100404:
					return 4000;
				case 100401:
					return 4010;
				case 100403:
					return 4030;
				case 100500:
					return 5000;
				case 100501:
					return 5010;
				case 100502:
					return 5020;
				case 100503:
					return 5030;
				case 100504:
					return 5040;
				case 100505:
					return 5050;
				case 100510:
				case 100600:
					return 5100;
				case 100520:
					return 5200;
				case 100521:
					return 5210;
				case 100522:
				case 100523:
					return 5220;
				case 100525:
					return 5250;
				case 100526:
				case 100590:
					return 5260;
				case 100540:
					return 5400;
				case 100601:
					return 6010;
				case 100602:
					return 6020;
			}
			return 10;
		}

		#endregion
	}
}
