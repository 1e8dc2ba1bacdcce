using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.PDA;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
    /// <summary>
    /// Peak suppression on a PDA channel: the suppression wavelength is where the spectrum of the
    /// interfering component has the same response as at the working wavelength, so the difference of
    /// the two channels cancels that component. Spectra are points (wavelength, response) sorted by
    /// wavelength and read with linear interpolation.
    /// </summary>
    internal static class PeakSuppressionHelper
    {
        public static Extremum GetExtremum(IEnumerable<Point> points, Func<Point, double> value)
        {
            var extremum = new Extremum();
            foreach (var point in points)
                extremum.AddValue(value(point));
            return extremum;
        }

        /// <summary>
        /// Response of the spectrum at the wavelength; NaN outside the spectrum.
        /// </summary>
        public static double? GetIntersectY(List<Point> spectr, double waveLength)
        {
            for (var i = 0; i + 1 < spectr.Count; i++)
            {
                if (spectr[i].X <= waveLength && waveLength <= spectr[i + 1].X)
                    return spectr[i].GetY(spectr[i + 1], waveLength);
            }
            return double.NaN;
        }

        /// <summary>
        /// Wavelengths where the spectrum crosses the response y, other than the working wavelength
        /// itself, nearest to the working wavelength first.
        /// </summary>
        public static List<double> GetIntersectX(List<Point> spectr, double y, double waveLength)
        {
            var result = new List<double>();
            if (double.IsNaN(y))
                return result;
            for (var i = 0; i + 1 < spectr.Count; i++)
            {
                var p1 = spectr[i];
                var p2 = spectr[i + 1];
                if ((p1.Y - y) * (p2.Y - y) > 0 || p1.Y == p2.Y)
                    continue;
                var x = p1.GetX(p2, y);
                if (double.IsNaN(x) || Math.Abs(x - waveLength) < 1e-9 || result.Contains(x))
                    continue;
                result.Add(x);
            }
            return result.OrderBy(a => Math.Abs(a - waveLength)).ToList();
        }
    }
}
