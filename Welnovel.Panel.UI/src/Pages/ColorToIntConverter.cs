/*
 * Packs WPF colors into ints and back, parses color strings, and supplies the fixed palette of tab
 * colors.
 */
namespace Welnovel.Panel.UI.Pages
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Media;

	internal static class ColorToIntConverter
	{
		public static Color ToColor(this int source)
		{
			// GetBytes returns bytes in the same machine order that ToInt32 read them, so they
			// come back as A, R, G, B and ToColor(ToInt(c)) gives c again.
			var data = BitConverter.GetBytes(source);

			return Color.FromArgb(data[0], data[1], data[2], data[3]);
		}

		public static int ToInt(this Color color)
		{
			// On a little-endian machine #FF112233 gives the bytes FF, 11, 22, 33 and the int
			// 0x332211FF.
			var data = new[] { color.A, color.R, color.G, color.B };
			return BitConverter.ToInt32(data, 0);
		}

		public static Color ToColor(this string source)
		{
			var converted = ColorConverter.ConvertFromString(source) as Color?;

			if (!converted.HasValue)
				return Colors.Transparent;

			return converted.Value;
		}

		public static int ToIntColor(this string source)
		{
			return ToColor(source).ToInt();
		}
	}

	public static class AdditionalTabColors
	{
		public static IEnumerable<int> Colors
		{
			get
			{
				// Each enumeration parses the strings again; the last entry has zero alpha, so it
				// is fully transparent.
				yield return "#FFE9DCBF".ToIntColor();
				yield return "#FFE9E8BF".ToIntColor();
				yield return "#FFD1E9BF".ToIntColor();
				yield return "#FFBFE9D2".ToIntColor();
				yield return "#FFBFE0E9".ToIntColor();
				yield return "#FFBFC6E9".ToIntColor();
				yield return "#FFE5BFE9".ToIntColor();
				yield return "#FFE9BFCB".ToIntColor();
				yield return "#00000000".ToIntColor();
			}
		}
	}
}
