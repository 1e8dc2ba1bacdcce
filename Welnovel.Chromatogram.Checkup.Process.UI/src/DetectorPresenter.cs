/*
 * Pairs each integrable channel of a chromatogram with a solid brush for display. The color comes
 * from the channel's Color extra, or is black when that extra is null. ColorExtension unpacks the
 * stored int into an ARGB color.
 */
namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    using System.Linq;
    using System.Windows.Media;

    using Welnovel.Chromatogram.Model;

    /// <summary>
    /// Class to unite name and color
    /// </summary>
    public class DetectorPresenter
    {
        public string Name { get; set; }
        public Brush Foreground { get; set; }
    }

    /// <summary>
    /// List of presenters
    /// </summary>
    public class DetectorPresenters : System.Collections.Generic.List<DetectorPresenter>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="chromatogram">chromatogram</param>
        public DetectorPresenters(Chromatogram chromatogram)
        {
            // Channel order is kept. A null Color entry gives black; otherwise its Value is
            // unboxed as int, which throws if a value of another type is stored there.
            AddRange(chromatogram.Channels.Where(ch => ch.IsIntegrable).Select(ch => new DetectorPresenter { Name = ch.Name, Foreground = new SolidColorBrush(ch.Extras["Color"] == null ? Colors.Black : ((int)ch.Extras["Color"].Value).ToColor()) }));
        }
    }

    static class ColorExtension
    {
        /// <summary>
        /// Bytes are taken from high to low as A, R, G, B, so 0xFF102030 gives A 255, R 16, G 32, B
        /// 48. Masking with 255 keeps each part in byte range, so negative ints (alpha above 127)
        /// convert too.
        /// </summary>
        public static System.Windows.Media.Color ToColor(this int integer)
        {
            return new System.Windows.Media.Color
            {
                A = System.Convert.ToByte((integer >> 24) & 255),
                R = System.Convert.ToByte((integer >> 16) & 255),
                G = System.Convert.ToByte((integer >> 8) & 255),
                B = System.Convert.ToByte((integer >> 0) & 255)
            };
        }
    }
}
