/*
 * Maps a value in 0..1 to a packed ARGB colour by interpolating between colour stops kept sorted
 * by position.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.UI.Chart.Helpers {
  
  /// <summary>Convert double to gradient color.</summary>
  internal class GradientColorConverter {

    private readonly List<KeyValuePair<double, Color>> _pairs = new List<KeyValuePair<double, Color>>();

    public void Clear() {
      _pairs.Clear();
    }

    private static int Comparision(KeyValuePair<double, Color> pair1, KeyValuePair<double, Color> pair2) {
      return pair1.Key.CompareTo(pair2.Key);
    }

    /// <summary>
    /// Percent is stored as a fraction, so 50 becomes 0.5, and the list is re-sorted after each add
    /// so ToColor can scan it in order.
    /// </summary>
    public void Add(double percent, Color color) {
      _pairs.Add(new KeyValuePair<double, Color>(percent / 100, color));
      _pairs.Sort(Comparision);
    }

    public int ToColor(double normalizedValue) {
      // Needs at least one stop, or the indexer throws. The scan ends at the first stop above the
      // value and pairs it with the one before; values outside the stops use the first two or last
      // two.
      var pair1 = _pairs[0];
      var pair2 = pair1;
      for (int i = 1; i < _pairs.Count; i++) {
        pair1 = pair2;
        pair2 = _pairs[i];
        if (pair2.Key > normalizedValue) {
          break;
        }
      }
      var r = Line.X2Y(pair1.Key, pair1.Value.R, pair2.Key, pair2.Value.R, normalizedValue);
      var g = Line.X2Y(pair1.Key, pair1.Value.G, pair2.Key, pair2.Value.G, normalizedValue);
      var b = Line.X2Y(pair1.Key, pair1.Value.B, pair2.Key, pair2.Value.B, normalizedValue);
      return ColorConverter.Rgb((byte) r, (byte) g, (byte) b);
    }

  }

}
