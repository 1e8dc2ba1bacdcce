/*
 * Parses a string of centimetre values separated by spaces into integer margins at the given dpi.
 * One value applies to all sides. Two values give horizontal then vertical. Three give left,
 * vertical, right. Four give left, top, right, bottom.
 */
using System.Globalization;

namespace Welnovel.ReportHelper
{
	/// <summary>
	/// Поля страницы (в пикселях)
	/// </summary>
	public class PageMargins
	{
		public int Left {get;set;}
		public int Top {get;set;}
		public int Right {get;set;}
		public int Bottom {get;set;}

		public PageMargins(string margins, byte dpi = 72){
			// Commas become dots, so "1,5" parses under the invariant culture. Splitting on single
			// spaces means a doubled space creates an empty part, which changes the count.
			var arr = margins.Replace(",", ".").Split(' ');
			switch (arr.Length) 
			{
				case 1:
					Bottom = Left = Right = Top = ConvertToPixels(arr[0], dpi);
					break;
				case 2:
					Right = Left = ConvertToPixels(arr[0], dpi);
					Bottom = Top = ConvertToPixels(arr[1], dpi);
					break;
				case 3:
					Left = ConvertToPixels(arr[0], dpi);
					Bottom = Top = ConvertToPixels(arr[1], dpi);
					Right = ConvertToPixels(arr[2], dpi);
					break;
				case 4:
					Left = ConvertToPixels(arr[0], dpi);
					Top = ConvertToPixels(arr[1], dpi);
					Right = ConvertToPixels(arr[2], dpi);
					Bottom = ConvertToPixels(arr[3], dpi);
					break;
				default:
					// Any other count, including five or more parts, falls back to 1.5 cm on every
					// side.
					Bottom = Left = Right = Top = ConvertToPixels("1.5", dpi);
					break;
			}
		}
		
		/// <summary>
		/// Перевод см в пиксели
		/// </summary>
		/// <param name="text">см</param>
		/// <param name="dpi">разрешение</param>
		private int ConvertToPixels(string text, byte dpi) {
			double value;
			// A value that does not parse becomes 1.5. The converted result is truncated to an
			// integer.
			return (int)(ReportExt.ConvertCm2Px(double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)? value : 1.5, dpi));
		}
	}
}
