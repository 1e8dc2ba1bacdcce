/*
 * Provides the pieces used to feed an IEvent sink with graphs and tables. FakeEvent implements
 * every IEvent member explicitly with an empty body, and Msd uses it when no sink is passed to its
 * constructor. Color holds packed colour constants and an 11-entry palette for picking series
 * colours by index. Render builds GraphSeq objects from raw values, key-value pairs, built scans,
 * centroids, single markers and text labels, each carrying a colour that defaults to Black.
 */
using System;
using System.Linq;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.Communication.Web
{
    public class FakeEvent : IEvent
    {
        void IEvent.InitLayout(uint col, params uint[] indexes)
        {
        }

        void IEvent.InitGraph(uint layoutIndex, string labelX, string labelY, string header)
        {
        }

        void IEvent.UpdateGraph(uint layoutIndex, bool append, params GraphSeq[] seqs)
        {
        }

        void IEvent.InitTable(uint layoutIndex, params string[] headers)
        {
        }

        void IEvent.UpdateTable(uint layoutIndex, bool append, params TableCell[] cells)
        {
        }

        void IEvent.ReportGenerated(string path, string serial, string timestamp)
        {
        }
    }

    public static class Color
    {
        /// <summary>
        /// Palette order used by FromIndex.
        /// </summary>
        static readonly uint[] Colors =
        {
            Blue, Red, Green, Navy, Maroon, Teal, SkyBlue, Purple, Olive, SteelBlue, Orange
        };

        public const uint Blue = 0xFFFF;
        public const uint Red = 0xFF0000FF;
        public const uint Green = 0x008000FF;
        public const uint Navy = 0x000080FF;
        public const uint Maroon = 0x800000FF;
        public const uint Teal = 0x008080FF;
        public const uint SkyBlue = 0x0064FFFF;
        public const uint Purple = 0x800080FF;
        public const uint Olive = 0x808000FF;
        public const uint SteelBlue = 0x4682B4FF;
        public const uint Orange = 0xC86400FF;

        public const uint Black = 0xFF;
        public const uint Gray = 0x808080FF;

        /// <summary>
        /// Cycles through the palette by absolute index: 0 gives Blue, 11 gives Blue again and -12
        /// gives Red. Math.Abs throws OverflowException for int.MinValue.
        /// </summary>
        public static uint FromIndex(int i)
        {
            return Colors[Math.Abs(i)%Colors.Length];
        }

        public static uint FromBool(bool ok)
        {
            return ok ? Green : Red;
        }
    }

    public static class Render
    {
        /// <summary>
        /// A single x with no Ys.
        /// </summary>
        public static GraphSeq Marker(double x, uint color = Color.Black)
        {
            return new GraphSeq
            {
                Xs = new[] {x},
                Color = color
            };
        }

        /// <summary>
        /// Trims non-finite values from both ends and sends the y values with only the first and
        /// last x. Xs are index2X(fir) and index2X(las), while Ys holds las - fir + 1 values, so the
        /// value at las is included. For [NaN,1,2,3,NaN], Ys is [1,2,3] with the ends at x of 1 and
        /// 3. If every value is non-finite, both ends become 0 and Ys is empty.
        /// </summary>
        public static GraphSeq Values(this System.Collections.Generic.IEnumerable<double> ys, Func<double, double> index2X, uint color = Color.Black)
        {
            var ysa = ys.ToArray();
            var fir = Array.FindIndex(ysa, NumericExtension.IsFinite);
            // No finite value: FindIndex returns -1 and fir is moved past the end.
            if (fir < 0) fir = ysa.Length;
            var las = Array.FindLastIndex(ysa, NumericExtension.IsFinite);
            if (las < 0) las = 0;
            // Only happens when no value is finite in a non-empty array; for an empty array fir
            // and las are both 0 already.
            if (fir > las)
                fir = las = 0;
            // The Length check keeps ysa[las] from indexing an empty array; when las is 0 and that
            // value is not finite, nothing is copied.
            var trunk = new double[ysa.Length == 0 || !NumericExtension.IsFinite(ysa[las]) ? 0 : las - fir + 1];
            Array.Copy(ysa, fir, trunk, 0, trunk.Length);
            return new GraphSeq
                           {
                               Xs = new[] { index2X(fir), index2X(las)},
                               Ys = trunk,
                               Color = color
                           };
        }

        /// <summary>
        /// Keys become Xs and values become Ys in enumeration order, duplicates included.
        /// </summary>
        public static GraphSeq Pairs(this System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<double, double>> pairs, uint color = Color.Black)
        {
            var pairsa = pairs.ToArray();
            var xs = new double[pairsa.Length];
            var ys = new double[pairsa.Length];
            for (int i = 0; i < pairsa.Length; i++)
            {
                xs[i] = pairsa[i].Key;
                ys[i] = pairsa[i].Value;
            }
            return new GraphSeq
            {
                Xs = xs,
                Ys = ys,
                Color = color
            };
        }

        /// <summary>
        /// Only the mass range is sent as Xs, with every intensity in Ys.
        /// </summary>
        public static GraphSeq Intensities(this ScanBuilded scan, uint color = Color.Black)
        {
            return new GraphSeq
            {
                Xs = new[] {scan.MinMass, scan.MaxMass},
                Ys = scan.Values.ToArray(),
                Color = color
            };
        }

        /// <summary>
        /// Same split as Pairs, using masses and values, drawn in the Spectrum style.
        /// </summary>
        public static GraphSeq Centroids(this System.Collections.Generic.IEnumerable<Centroid> centroids, uint color = Color.Black)
        {
            var cs = centroids.ToArray();
            var xs = new double[cs.Length];
            var ys = new double[cs.Length];
            for (int i = 0; i < cs.Length; i++)
            {
                xs[i] = cs[i].Mass;
                ys[i] = cs[i].Value;
            }
            return new GraphSeq
            {
                Xs = xs,
                Ys = ys,
                Style = GraphSeqStyle.Spectrum,
                Color = color
            };
        }

        /// <summary>
        /// A text-only sequence carrying one label.
        /// </summary>
        public static GraphSeq Info(string info, uint color = Color.Black)
        {
            return new GraphSeq
            {
                Labels = new[]{info},
                Color = color
            };
        }
    }
}
