namespace Welnovel.UI.Chart.Helpers {

  /// <summary>Convert double to color.</summary>
  internal static class ColorConverter {

    /// <summary>
    /// Values below the range show as dark blue and above it as dark red, distinct from the rainbow
    /// ends.
    /// </summary>
    private static readonly int UnderflowColor = Rgb(0, 0, 127);
    
		private static readonly int OverflowColor = Rgb(127, 0, 0);

    private static readonly RainbowColorConverter Converter = new RainbowColorConverter();

    /// <summary>Normalize the value to the interval [0 .. 1]</summary>
    /// <param name="value">Absolute value.</param>
    /// <param name="minimum">Minimum of the bracket.</param>
    /// <param name="range">Length of the bracket.</param>
    /// <returns>Normalized value.</returns>
    internal static double Normalize(double value, double minimum, double range) {
      // A zero range gives infinity or NaN; NaN passes both range checks in ToColor.
      return (value-minimum) / range;
    }
    
    /// <summary>
    /// Packs opaque ARGB into one int, e.g. (255, 0, 0) gives 0xFFFF0000.
    /// </summary>
    internal static int Rgb(byte r, byte g, byte b) {
      return unchecked((int)0xff000000) | (r << 16) | (g << 8) | (b);
    }

    public static int ToColor(this double normalizedValue) {
      if (normalizedValue < 0) {
        return UnderflowColor;
      }
      if (normalizedValue > 1) {
        return OverflowColor;
      }
      return Converter.ToColor(normalizedValue);
    }

  }

}
