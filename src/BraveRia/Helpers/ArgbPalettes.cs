/*
 * Builds lists of packed colors for palettes from two static tables: 48 plain 24-bit values and 19
 * named material color families, each with an ordered list of shade variants. The static
 * constructor fills both tables once, before either method first runs. Each method then picks
 * entries from the tables, splits each one into red, green and blue with ArgbHelper, and repacks
 * it with the caller's alpha, so the alpha stored in the tables never reaches the result.
 * OnlyMaterialDarks lays families out in fixed nine-slot groups padded with zeros.
 * OnlyMaterialDarksAndFluents appends six shades per family and then every plain value, with no
 * padding.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraveRia.Helpers
{
	/// <summary>
	/// Holds no state apart from the two public static tables. Because those tables are public and
	/// mutable, any change other code makes to them changes what both methods return from then on.
	/// </summary>
	public static class ArgbPalettes
	{
		/// <summary>
		/// Returns a new list laid out in groups of nine. With pures set, the first group is six
		/// pure channel colors and three zeros. Then each family gives its variants at indices 4 to
		/// 9, followed by those from index 11 on, or by three zeros when it has only ten variants.
		/// With the shown tables that is 19 × 9 = 171 entries, or 180 with pures. A family with
		/// fewer than ten variants makes the indexer throw ArgumentOutOfRangeException.
		/// </summary>
		public static List<uint> OnlyMaterialDarks (byte alpha, bool pures)
		{
			List<uint> colors;

			// pures decides whether a leading block of primary colors comes first, and so shifts
			// every family's group by nine slots.
			if (pures)
			{
				colors = new List<uint> (MaterialColors.Count * 6 + 6);

				// Each primary channel appears twice, at 255 and at 192, with the other two
				// channels at zero, giving six colors in red, green, blue order.
				colors.Add (ArgbHelper.CreateColor (alpha, 255, 0, 0));
				colors.Add (ArgbHelper.CreateColor (alpha, 192, 0, 0));

				colors.Add (ArgbHelper.CreateColor (alpha, 0, 255, 0));
				colors.Add (ArgbHelper.CreateColor (alpha, 0, 192, 0));

				colors.Add (ArgbHelper.CreateColor (alpha,  0, 0, 255));
				colors.Add (ArgbHelper.CreateColor (alpha,  0, 0, 192));

				// Three zero entries pad the pure block to nine slots, so it lines up with the
				// nine-slot group each family adds below.
				colors.Add (0);
				colors.Add (0);
				colors.Add (0);
			}
			else
			{
				// Without pures, the first family's group starts at index 0.
				colors = new List<uint> (MaterialColors.Count * 6);
			}

			// Families are added in table order, so a group's position follows from its family's
			// index in MaterialColors. For example, with pures set, Red fills slots 9 to 17 and
			// Pink fills slots 18 to 26.
			foreach (MaterialColor mc in MaterialColors)
			{
				// Indices 4 to 9 are six consecutive variants, the entries named 400 to 900 in
				// every shown family.
				for (int i = 4; i < 10; ++i)
				{
					uint color = mc.Variants[i].Color;
					// The source value is split into channels and rebuilt with the caller's alpha,
					// so any top byte in the table value is dropped.
					colors.Add (ArgbHelper.CreateColor (alpha, ArgbHelper.Red (color), ArgbHelper.Green (color), ArgbHelper.Blue (color)));
				}

				// Index 10 is skipped, so a 14-variant family contributes indices 11, 12 and 13
				// (named a200, a400 and a700) and leaves a100 out. The group stays nine wide only
				// when a family has exactly 10 or 14 variants. With 12 variants this branch would
				// add just one entry and shift every later group.
				if (mc.Variants.Count > 10)
				{
					for (int i = 11; i < mc.Variants.Count; ++i)
					{
						uint color = mc.Variants[i].Color;
						colors.Add (ArgbHelper.CreateColor (alpha, ArgbHelper.Red (color), ArgbHelper.Green (color), ArgbHelper.Blue (color)));
					}
				}
				else
				{
					// Ten-variant families (Brown, Grey and Blue Grey in the shown table) get
					// three zeros here, so the next family still starts on a multiple of nine.
					for (int i = 0; i < 3; ++i)
					{
						colors.Add (0);
					}
				}
			}

			// A fresh list is built on every call, so callers can change it without touching the
			// tables.
			return colors;
		}
		/// <summary>
		/// Unlike OnlyMaterialDarks, this adds no zero padding and no variants past index 9. Each
		/// family gives at most six entries, and then all plain values follow in table order. With
		/// the shown tables the result has 19 × 6 + 48 = 162 entries, or 168 with pures, which
		/// equals the starting capacity.
		/// </summary>
		public static List <uint> OnlyMaterialDarksAndFluents (byte alpha, bool pures)
		{
			List<uint> colors;

			if (pures)
			{
				colors = new List<uint> (MaterialColors.Count * 6 + 6 + FluentColors.Count);

				// These are the same six pure colors as in OnlyMaterialDarks, but without the
				// three zero slots, so the family runs start right after them at index 6.
				colors.Add (ArgbHelper.CreateColor (alpha, 255, 0, 0));
				colors.Add (ArgbHelper.CreateColor (alpha, 192, 0, 0));

				colors.Add (ArgbHelper.CreateColor (alpha, 0, 255, 0));
				colors.Add (ArgbHelper.CreateColor (alpha, 0, 192, 0));

				colors.Add (ArgbHelper.CreateColor (alpha, 0, 0, 255));
				colors.Add (ArgbHelper.CreateColor (alpha, 0, 0, 192));
			}
			else
			{
				// Without pures, Red's six shades take indices 0 to 5 and the plain values start
				// at index 114.
				colors = new List<uint> (MaterialColors.Count * 6 + FluentColors.Count);
			}
			
			// Skip(4).Take(6) selects variants 4 to 9, like the indexed loop in OnlyMaterialDarks.
			// A family shorter than ten variants yields fewer entries here instead of throwing,
			// which moves every later position in the list.
			foreach (MaterialColor mc in MaterialColors )
			{
				colors.AddRange (mc.Variants.Skip (4).Take (6).Select (v => ArgbHelper.CreateColor (alpha, ArgbHelper.Red (v.Color), ArgbHelper.Green (v.Color), ArgbHelper.Blue (v.Color))));
			}

			// Every plain value is appended last, in table order, each rebuilt with the caller's
			// alpha in the same way as the family variants. With pures set, they occupy indices
			// 120 to 167.
			colors.AddRange (FluentColors.Select (rgb => ArgbHelper.CreateColor (alpha, ArgbHelper.Red (rgb), ArgbHelper.Green (rgb), ArgbHelper.Blue (rgb))));

			return colors;
		}
		/// <summary>
		/// Forty-eight values written as six hex digits, so the top byte of each uint is zero. Only
		/// OnlyMaterialDarksAndFluents reads them, and it appends all of them.
		/// </summary>
		static public List <uint> FluentColors;
		/// <summary>
		/// The families' fixed order sets the group order in both results. The fixed index ranges
		/// in both methods rely on each Variants list running in order from index 0.
		/// </summary>
		static public List <MaterialColor> MaterialColors;
		/// <summary>
		/// Runs once, before the class is first used, so both tables are filled before either
		/// method reads them.
		/// </summary>
		static ArgbPalettes ()
		{
			// The order of these additions becomes the order at the end of the mixed list, so
			// inserting a value shifts every position after it.
			FluentColors = new List<uint> ();
			FluentColors.Add (0xFFB900);
			FluentColors.Add (0xE74856);
			FluentColors.Add (0x0078D7);
			FluentColors.Add (0x0099BC);
			FluentColors.Add (0x7A7574);
			FluentColors.Add (0x767676);
			FluentColors.Add (0xFF8C00);
			FluentColors.Add (0xE81123);
			FluentColors.Add (0x0063B1);
			FluentColors.Add (0x2D7D9A);
			FluentColors.Add (0x5D5A58);
			FluentColors.Add (0x4C4A48);
			FluentColors.Add (0xF7630C);
			FluentColors.Add (0xEA005E);
			FluentColors.Add (0x8E8CD8);
			FluentColors.Add (0x00B7C3);
			FluentColors.Add (0x68768A);
			FluentColors.Add (0x69797E);
			FluentColors.Add (0xCA5010);
			FluentColors.Add (0xC30052);
			FluentColors.Add (0x6B69D6);
			FluentColors.Add (0x038387);
			FluentColors.Add (0x515C6B);
			FluentColors.Add (0x4A5459);
			FluentColors.Add (0xDA3B01);
			FluentColors.Add (0xE3008C);
			FluentColors.Add (0x8764B8);
			FluentColors.Add (0x00B294);
			FluentColors.Add (0x567C73);
			FluentColors.Add (0x647C64);
			FluentColors.Add (0xEF6950);
			FluentColors.Add (0xBF0077);
			FluentColors.Add (0x744DA9);
			FluentColors.Add (0x018574);
			FluentColors.Add (0x486860);
			FluentColors.Add (0x525E54);
			FluentColors.Add (0xD13438);
			FluentColors.Add (0xC239B3);
			FluentColors.Add (0xB146C2);
			FluentColors.Add (0x00CC6A);
			FluentColors.Add (0x498205);
			FluentColors.Add (0x847545);
			FluentColors.Add (0xFF4343);
			FluentColors.Add (0x9A0089);
			FluentColors.Add (0x881798);
			FluentColors.Add (0x10893E);
			FluentColors.Add (0x107C10);
			FluentColors.Add (0x7E735F);
		  
			// Every family below has PresentationColorIndex 5, a value neither method in this
			// class reads.
			MaterialColors = new List<MaterialColor>();
			// Sixteen families, Red through Deep Orange, hold fourteen variants each. Indices 0 to
			// 9 are named 50 to 900, and indices 10 to 13 are named a100 to a700.
			// OnlyMaterialDarks takes indices 4 to 9 and 11 to 13 from these families.
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Red",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xFFEBEEu},
						new MaterialColorVariant  {Name = "100", Color = 0xFFCDD2u},
						new MaterialColorVariant  {Name = "200", Color = 0xEF9A9Au},
						new MaterialColorVariant  {Name = "300", Color = 0xE57373u},
						new MaterialColorVariant  {Name = "400", Color = 0xEF5350u},
						new MaterialColorVariant  {Name = "500", Color = 0xF44336u},
						new MaterialColorVariant  {Name = "600", Color = 0xE53935u},
						new MaterialColorVariant  {Name = "700", Color = 0xD32F2Fu},
						new MaterialColorVariant  {Name = "800", Color = 0xC62828u},
						new MaterialColorVariant  {Name = "900", Color = 0xB71C1Cu},
						new MaterialColorVariant  {Name = "a100", Color = 0xFF8A80u},
						new MaterialColorVariant  {Name = "a200", Color = 0xFF5252u},
						new MaterialColorVariant  {Name = "a400", Color = 0xFF1744u},
						new MaterialColorVariant  {Name = "a700", Color = 0xD50000u}
					}
				});
			// Like every family, Pink keeps its shade order by index, because both methods choose
			// entries by position rather than by Name.
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Pink",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xFCE4ECu},
						new MaterialColorVariant  {Name = "100", Color = 0xF8BBD0u},
						new MaterialColorVariant  {Name = "200", Color = 0xF48FB1u},
						new MaterialColorVariant  {Name = "300", Color = 0xF06292u},
						new MaterialColorVariant  {Name = "400", Color = 0xEC407Au},
						new MaterialColorVariant  {Name = "500", Color = 0xE91E63u},
						new MaterialColorVariant  {Name = "600", Color = 0xD81B60u},
						new MaterialColorVariant  {Name = "700", Color = 0xC2185Bu},
						new MaterialColorVariant  {Name = "800", Color = 0xAD1457u},
						new MaterialColorVariant  {Name = "900", Color = 0x880E4Fu},
						new MaterialColorVariant  {Name = "a100", Color = 0xFF80ABu},
						new MaterialColorVariant  {Name = "a200", Color = 0xFF4081u},
						new MaterialColorVariant  {Name = "a400", Color = 0xF50057u},
						new MaterialColorVariant  {Name = "a700", Color = 0xC51162u}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Purple",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xF3E5F5u},
						new MaterialColorVariant  {Name = "100", Color = 0xE1BEE7u},
						new MaterialColorVariant  {Name = "200", Color = 0xCE93D8u},
						new MaterialColorVariant  {Name = "300", Color = 0xBA68C8u},
						new MaterialColorVariant  {Name = "400", Color = 0xAB47BCu},
						new MaterialColorVariant  {Name = "500", Color = 0x9C27B0u},
						new MaterialColorVariant  {Name = "600", Color = 0x8E24AAu},
						new MaterialColorVariant  {Name = "700", Color = 0x7B1FA2u},
						new MaterialColorVariant  {Name = "800", Color = 0x6A1B9Au},
						new MaterialColorVariant  {Name = "900", Color = 0x4A148Cu},
						new MaterialColorVariant  {Name = "a100", Color = 0xEA80FCu},
						new MaterialColorVariant  {Name = "a200", Color = 0xE040FBu},
						new MaterialColorVariant  {Name = "a400", Color = 0xD500F9u},
						new MaterialColorVariant  {Name = "a700", Color = 0xAA00FFu}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Deep Purple",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xEDE7F6u},
						new MaterialColorVariant  {Name = "100", Color = 0xD1C4E9u},
						new MaterialColorVariant  {Name = "200", Color = 0xB39DDBu},
						new MaterialColorVariant  {Name = "300", Color = 0x9575CDu},
						new MaterialColorVariant  {Name = "400", Color = 0x7E57C2u},
						new MaterialColorVariant  {Name = "500", Color = 0x673AB7u},
						new MaterialColorVariant  {Name = "600", Color = 0x5E35B1u},
						new MaterialColorVariant  {Name = "700", Color = 0x512DA8u},
						new MaterialColorVariant  {Name = "800", Color = 0x4527A0u},
						new MaterialColorVariant  {Name = "900", Color = 0x311B92u},
						new MaterialColorVariant  {Name = "a100", Color = 0xB388FFu},
						new MaterialColorVariant  {Name = "a200", Color = 0x7C4DFFu},
						new MaterialColorVariant  {Name = "a400", Color = 0x651FFFu},
						new MaterialColorVariant  {Name = "a700", Color = 0x6200EAu}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Indigo",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xE8EAF6u},
						new MaterialColorVariant  {Name = "100", Color = 0xC5CAE9u},
						new MaterialColorVariant  {Name = "200", Color = 0x9FA8DAu},
						new MaterialColorVariant  {Name = "300", Color = 0x7986CBu},
						new MaterialColorVariant  {Name = "400", Color = 0x5C6BC0u},
						new MaterialColorVariant  {Name = "500", Color = 0x3F51B5u},
						new MaterialColorVariant  {Name = "600", Color = 0x3949ABu},
						new MaterialColorVariant  {Name = "700", Color = 0x303F9Fu},
						new MaterialColorVariant  {Name = "800", Color = 0x283593u},
						new MaterialColorVariant  {Name = "900", Color = 0x1A237Eu},
						new MaterialColorVariant  {Name = "a100", Color = 0x8C9EFFu},
						new MaterialColorVariant  {Name = "a200", Color = 0x536DFEu},
						new MaterialColorVariant  {Name = "a400", Color = 0x3D5AFEu},
						new MaterialColorVariant  {Name = "a700", Color = 0x304FFEu}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Blue",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xE3F2FDu},
						new MaterialColorVariant  {Name = "100", Color = 0xBBDEFBu},
						new MaterialColorVariant  {Name = "200", Color = 0x90CAF9u},
						new MaterialColorVariant  {Name = "300", Color = 0x64B5F6u},
						new MaterialColorVariant  {Name = "400", Color = 0x42A5F5u},
						new MaterialColorVariant  {Name = "500", Color = 0x2196F3u},
						new MaterialColorVariant  {Name = "600", Color = 0x1E88E5u},
						new MaterialColorVariant  {Name = "700", Color = 0x1976D2u},
						new MaterialColorVariant  {Name = "800", Color = 0x1565C0u},
						new MaterialColorVariant  {Name = "900", Color = 0x0D47A1u},
						new MaterialColorVariant  {Name = "a100", Color = 0x82B1FFu},
						new MaterialColorVariant  {Name = "a200", Color = 0x448AFFu},
						new MaterialColorVariant  {Name = "a400", Color = 0x2979FFu},
						new MaterialColorVariant  {Name = "a700", Color = 0x2962FFu}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Light Blue",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xE1F5FEu},
						new MaterialColorVariant  {Name = "100", Color = 0xB3E5FCu},
						new MaterialColorVariant  {Name = "200", Color = 0x81D4FAu},
						new MaterialColorVariant  {Name = "300", Color = 0x4FC3F7u},
						new MaterialColorVariant  {Name = "400", Color = 0x29B6F6u},
						new MaterialColorVariant  {Name = "500", Color = 0x03A9F4u},
						new MaterialColorVariant  {Name = "600", Color = 0x039BE5u},
						new MaterialColorVariant  {Name = "700", Color = 0x0288D1u},
						new MaterialColorVariant  {Name = "800", Color = 0x0277BDu},
						new MaterialColorVariant  {Name = "900", Color = 0x01579Bu},
						new MaterialColorVariant  {Name = "a100", Color = 0x80D8FFu},
						new MaterialColorVariant  {Name = "a200", Color = 0x40C4FFu},
						new MaterialColorVariant  {Name = "a400", Color = 0x00B0FFu},
						new MaterialColorVariant  {Name = "a700", Color = 0x0091EAu}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Cyan",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xE0F7FAu},
						new MaterialColorVariant  {Name = "100", Color = 0xB2EBF2u},
						new MaterialColorVariant  {Name = "200", Color = 0x80DEEAu},
						new MaterialColorVariant  {Name = "300", Color = 0x4DD0E1u},
						new MaterialColorVariant  {Name = "400", Color = 0x26C6DAu},
						new MaterialColorVariant  {Name = "500", Color = 0x00BCD4u},
						new MaterialColorVariant  {Name = "600", Color = 0x00ACC1u},
						new MaterialColorVariant  {Name = "700", Color = 0x0097A7u},
						new MaterialColorVariant  {Name = "800", Color = 0x00838Fu},
						new MaterialColorVariant  {Name = "900", Color = 0x006064u},
						new MaterialColorVariant  {Name = "a100", Color = 0x84FFFFu},
						new MaterialColorVariant  {Name = "a200", Color = 0x18FFFFu},
						new MaterialColorVariant  {Name = "a400", Color = 0x00E5FFu},
						new MaterialColorVariant  {Name = "a700", Color = 0x00B8D4u}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Teal",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xE0F2F1u},
						new MaterialColorVariant  {Name = "100", Color = 0xB2DFDBu},
						new MaterialColorVariant  {Name = "200", Color = 0x80CBC4u},
						new MaterialColorVariant  {Name = "300", Color = 0x4DB6ACu},
						new MaterialColorVariant  {Name = "400", Color = 0x26A69Au},
						new MaterialColorVariant  {Name = "500", Color = 0x009688u},
						new MaterialColorVariant  {Name = "600", Color = 0x00897Bu},
						new MaterialColorVariant  {Name = "700", Color = 0x00796Bu},
						new MaterialColorVariant  {Name = "800", Color = 0x00695Cu},
						new MaterialColorVariant  {Name = "900", Color = 0x004D40u},
						new MaterialColorVariant  {Name = "a100", Color = 0xA7FFEBu},
						new MaterialColorVariant  {Name = "a200", Color = 0x64FFDAu},
						new MaterialColorVariant  {Name = "a400", Color = 0x1DE9B6u},
						new MaterialColorVariant  {Name = "a700", Color = 0x00BFA5u}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Green",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xE8F5E9u},
						new MaterialColorVariant  {Name = "100", Color = 0xC8E6C9u},
						new MaterialColorVariant  {Name = "200", Color = 0xA5D6A7u},
						new MaterialColorVariant  {Name = "300", Color = 0x81C784u},
						new MaterialColorVariant  {Name = "400", Color = 0x66BB6Au},
						new MaterialColorVariant  {Name = "500", Color = 0x4CAF50u},
						new MaterialColorVariant  {Name = "600", Color = 0x43A047u},
						new MaterialColorVariant  {Name = "700", Color = 0x388E3Cu},
						new MaterialColorVariant  {Name = "800", Color = 0x2E7D32u},
						new MaterialColorVariant  {Name = "900", Color = 0x1B5E20u},
						new MaterialColorVariant  {Name = "a100", Color = 0xB9F6CAu},
						new MaterialColorVariant  {Name = "a200", Color = 0x69F0AEu},
						new MaterialColorVariant  {Name = "a400", Color = 0x00E676u},
						new MaterialColorVariant  {Name = "a700", Color = 0x00C853u}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Light Green",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xF1F8E9u},
						new MaterialColorVariant  {Name = "100", Color = 0xDCEDC8u},
						new MaterialColorVariant  {Name = "200", Color = 0xC5E1A5u},
						new MaterialColorVariant  {Name = "300", Color = 0xAED581u},
						new MaterialColorVariant  {Name = "400", Color = 0x9CCC65u},
						new MaterialColorVariant  {Name = "500", Color = 0x8BC34Au},
						new MaterialColorVariant  {Name = "600", Color = 0x7CB342u},
						new MaterialColorVariant  {Name = "700", Color = 0x689F38u},
						new MaterialColorVariant  {Name = "800", Color = 0x558B2Fu},
						new MaterialColorVariant  {Name = "900", Color = 0x33691Eu},
						new MaterialColorVariant  {Name = "a100", Color = 0xCCFF90u},
						new MaterialColorVariant  {Name = "a200", Color = 0xB2FF59u},
						new MaterialColorVariant  {Name = "a400", Color = 0x76FF03u},
						new MaterialColorVariant  {Name = "a700", Color = 0x64DD17u}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Lime",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xF9FBE7u},
						new MaterialColorVariant  {Name = "100", Color = 0xF0F4C3u},
						new MaterialColorVariant  {Name = "200", Color = 0xE6EE9Cu},
						new MaterialColorVariant  {Name = "300", Color = 0xDCE775u},
						new MaterialColorVariant  {Name = "400", Color = 0xD4E157u},
						new MaterialColorVariant  {Name = "500", Color = 0xCDDC39u},
						new MaterialColorVariant  {Name = "600", Color = 0xC0CA33u},
						new MaterialColorVariant  {Name = "700", Color = 0xAFB42Bu},
						new MaterialColorVariant  {Name = "800", Color = 0x9E9D24u},
						new MaterialColorVariant  {Name = "900", Color = 0x827717u},
						new MaterialColorVariant  {Name = "a100", Color = 0xF4FF81u},
						new MaterialColorVariant  {Name = "a200", Color = 0xEEFF41u},
						new MaterialColorVariant  {Name = "a400", Color = 0xC6FF00u},
						new MaterialColorVariant  {Name = "a700", Color = 0xAEEA00u}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Yellow",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xFFFDE7u},
						new MaterialColorVariant  {Name = "100", Color = 0xFFF9C4u},
						new MaterialColorVariant  {Name = "200", Color = 0xFFF59Du},
						new MaterialColorVariant  {Name = "300", Color = 0xFFF176u},
						new MaterialColorVariant  {Name = "400", Color = 0xFFEE58u},
						new MaterialColorVariant  {Name = "500", Color = 0xFFEB3Bu},
						new MaterialColorVariant  {Name = "600", Color = 0xFDD835u},
						new MaterialColorVariant  {Name = "700", Color = 0xFBC02Du},
						new MaterialColorVariant  {Name = "800", Color = 0xF9A825u},
						new MaterialColorVariant  {Name = "900", Color = 0xF57F17u},
						new MaterialColorVariant  {Name = "a100", Color = 0xFFFF8Du},
						new MaterialColorVariant  {Name = "a200", Color = 0xFFFF00u},
						new MaterialColorVariant  {Name = "a400", Color = 0xFFEA00u},
						new MaterialColorVariant  {Name = "a700", Color = 0xFFD600u}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Amber",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xFFF8E1u},
						new MaterialColorVariant  {Name = "100", Color = 0xFFECB3u},
						new MaterialColorVariant  {Name = "200", Color = 0xFFE082u},
						new MaterialColorVariant  {Name = "300", Color = 0xFFD54Fu},
						new MaterialColorVariant  {Name = "400", Color = 0xFFCA28u},
						new MaterialColorVariant  {Name = "500", Color = 0xFFC107u},
						new MaterialColorVariant  {Name = "600", Color = 0xFFB300u},
						new MaterialColorVariant  {Name = "700", Color = 0xFFA000u},
						new MaterialColorVariant  {Name = "800", Color = 0xFF8F00u},
						new MaterialColorVariant  {Name = "900", Color = 0xFF6F00u},
						new MaterialColorVariant  {Name = "a100", Color = 0xFFE57Fu},
						new MaterialColorVariant  {Name = "a200", Color = 0xFFD740u},
						new MaterialColorVariant  {Name = "a400", Color = 0xFFC400u},
						new MaterialColorVariant  {Name = "a700", Color = 0xFFAB00u}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Orange",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xFFF3E0u},
						new MaterialColorVariant  {Name = "100", Color = 0xFFE0B2u},
						new MaterialColorVariant  {Name = "200", Color = 0xFFCC80u},
						new MaterialColorVariant  {Name = "300", Color = 0xFFB74Du},
						new MaterialColorVariant  {Name = "400", Color = 0xFFA726u},
						new MaterialColorVariant  {Name = "500", Color = 0xFF9800u},
						new MaterialColorVariant  {Name = "600", Color = 0xFB8C00u},
						new MaterialColorVariant  {Name = "700", Color = 0xF57C00u},
						new MaterialColorVariant  {Name = "800", Color = 0xEF6C00u},
						new MaterialColorVariant  {Name = "900", Color = 0xE65100u},
						new MaterialColorVariant  {Name = "a100", Color = 0xFFD180u},
						new MaterialColorVariant  {Name = "a200", Color = 0xFFAB40u},
						new MaterialColorVariant  {Name = "a400", Color = 0xFF9100u},
						new MaterialColorVariant  {Name = "a700", Color = 0xFF6D00u}
					}
				});
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Deep Orange",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xFBE9E7u},
						new MaterialColorVariant  {Name = "100", Color = 0xFFCCBCu},
						new MaterialColorVariant  {Name = "200", Color = 0xFFAB91u},
						new MaterialColorVariant  {Name = "300", Color = 0xFF8A65u},
						new MaterialColorVariant  {Name = "400", Color = 0xFF7043u},
						new MaterialColorVariant  {Name = "500", Color = 0xFF5722u},
						new MaterialColorVariant  {Name = "600", Color = 0xF4511Eu},
						new MaterialColorVariant  {Name = "700", Color = 0xE64A19u},
						new MaterialColorVariant  {Name = "800", Color = 0xD84315u},
						new MaterialColorVariant  {Name = "900", Color = 0xBF360Cu},
						new MaterialColorVariant  {Name = "a100", Color = 0xFF9E80u},
						new MaterialColorVariant  {Name = "a200", Color = 0xFF6E40u},
						new MaterialColorVariant  {Name = "a400", Color = 0xFF3D00u},
						new MaterialColorVariant  {Name = "a700", Color = 0xDD2C00u}
					}
				});
			// Brown and the two families after it hold only ten variants, indices 0 to 9.
			// OnlyMaterialDarks pads each of them with three zeros, and the LINQ path still finds
			// all six of indices 4 to 9.
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Brown",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xEFEBE9u},
						new MaterialColorVariant  {Name = "100", Color = 0xD7CCC8u},
						new MaterialColorVariant  {Name = "200", Color = 0xBCAAA4u},
						new MaterialColorVariant  {Name = "300", Color = 0xA1887Fu},
						new MaterialColorVariant  {Name = "400", Color = 0x8D6E63u},
						new MaterialColorVariant  {Name = "500", Color = 0x795548u},
						new MaterialColorVariant  {Name = "600", Color = 0x6D4C41u},
						new MaterialColorVariant  {Name = "700", Color = 0x5D4037u},
						new MaterialColorVariant  {Name = "800", Color = 0x4E342Eu},
						new MaterialColorVariant  {Name = "900", Color = 0x3E2723u},
					}
				});
			// Grey has ten variants, like Brown. Accent variants added here would need to number
			// exactly four to keep Grey's group nine slots wide in OnlyMaterialDarks.
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Grey",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xFAFAFAu},
						new MaterialColorVariant  {Name = "100", Color = 0xF5F5F5u},
						new MaterialColorVariant  {Name = "200", Color = 0xEEEEEEu},
						new MaterialColorVariant  {Name = "300", Color = 0xE0E0E0u},
						new MaterialColorVariant  {Name = "400", Color = 0xBDBDBDu},
						new MaterialColorVariant  {Name = "500", Color = 0x9E9E9Eu},
						new MaterialColorVariant  {Name = "600", Color = 0x757575u},
						new MaterialColorVariant  {Name = "700", Color = 0x616161u},
						new MaterialColorVariant  {Name = "800", Color = 0x424242u},
						new MaterialColorVariant  {Name = "900", Color = 0x212121u},
					}
				});
			// Blue Grey is the last family. Its group ends the OnlyMaterialDarks result and comes
			// directly before the plain values in OnlyMaterialDarksAndFluents.
			MaterialColors.Add (
				new MaterialColor
				{
					Name = "Blue Grey",
					PresentationColorIndex = 5,
					Variants = new List<MaterialColorVariant>
					{
						new MaterialColorVariant  {Name = "50", Color = 0xECEFF1u},
						new MaterialColorVariant  {Name = "100", Color = 0xCFD8DCu},
						new MaterialColorVariant  {Name = "200", Color = 0xB0BEC5u},
						new MaterialColorVariant  {Name = "300", Color = 0x90A4AEu},
						new MaterialColorVariant  {Name = "400", Color = 0x78909Cu},
						new MaterialColorVariant  {Name = "500", Color = 0x607D8Bu},
						new MaterialColorVariant  {Name = "600", Color = 0x546E7Au},
						new MaterialColorVariant  {Name = "700", Color = 0x455A64u},
						new MaterialColorVariant  {Name = "800", Color = 0x37474Fu},
						new MaterialColorVariant  {Name = "900", Color = 0x263238u},
					}
				});
		}
	}
}
