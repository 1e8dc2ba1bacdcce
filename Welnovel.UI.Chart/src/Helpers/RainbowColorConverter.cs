/*
 * Maps a value in 0..1 to a fully saturated, full-brightness hue packed as ARGB, running from blue
 * (hue 240 at 0) to red (hue 0 at 1).
 */
using System;

namespace Welnovel.UI.Chart.Helpers {

  /// <summary>Convert double to gradient rainbow color.</summary>
  internal class RainbowColorConverter {

    private static int HsvToRgb(double hue, double saturation, double value) {
      value *= 255;
      hue /= 60;
      var remainder = hue - Math.Floor(hue);
      var byte1 = (byte)(value * (1 - saturation));
      var byte2 = (byte)(value * (1 - saturation * remainder));
      var byte3 = (byte)(value * (1 - saturation * (1 - remainder)));
      var byte4 = (byte)value;
      // The integer part of hue/60 picks the sector. Example: 0.5 gives hue 120, sector 2 and
      // remainder 0, so the result is Rgb(0, 255, 0); a sector outside 0..5 returns 0.
      switch ((int)hue) {
        case 0: return ColorConverter.Rgb(byte4, byte3, byte1);
        case 1: return ColorConverter.Rgb(byte2, byte4, byte1);
        case 2: return ColorConverter.Rgb(byte1, byte4, byte3);
        case 3: return ColorConverter.Rgb(byte1, byte2, byte4);
        case 4: return ColorConverter.Rgb(byte3, byte1, byte4);
        case 5: return ColorConverter.Rgb(byte4, byte1, byte2);
      }
      return 0;
    }
    
    public int ToColor(double normalizedValue) {
      return HsvToRgb((1 - normalizedValue) * 240, 1, 1);
    }

  }
  
}
