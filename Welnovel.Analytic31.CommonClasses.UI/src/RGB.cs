using System;
using System.Windows.Media;

namespace Welnovel.Analytic31.CommonClasses.UI
{
	/// <summary>
	/// Fully managed structure for representing RGB colors. Fields R, G, and B are all nominally
	/// in the [0 .. 1] range, although they are not clamped. You can easily convert a Color
	/// to an RGB struct, manipulate it, then convert it back.
	/// </summary>
	public struct RGB
	{
		public Double R;
		public Double G;
		public Double B;

		#region Conversion helpers...

		public Color ToColor()
		{
			// Alpha is not kept; the result is always opaque.
			return Color.FromRgb(ToByte(R), ToByte(G), ToByte(B));
		}

		private static Byte ToByte(Double v)
		{
			// Values are clamped here, so 1.2 gives 255 and -0.1 gives 0; 0.5 rounds to 128.
			var c = Math.Min(1.0, Math.Max(0.0, v));
			return (Byte)Math.Round(255 * c);
		}

		private static Double ToDouble(Byte v)
		{
			return System.Convert.ToDouble(v) / 255;
		}

		public static RGB FromColor(Color c)
		{
			return new RGB { R = ToDouble(c.R), G = ToDouble(c.G), B = ToDouble(c.B) };
		}

		#endregion
	}
}
