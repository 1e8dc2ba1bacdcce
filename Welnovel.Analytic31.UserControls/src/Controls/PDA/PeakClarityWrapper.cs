using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Chromatogram.Model;
using Vector = Welnovel.Analytic31.CommonClasses.PDA.Vector;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
    /// <summary>
    /// Spectral clarity (purity) of a peak on a PDA channel: for each scan between the peak's begin and
    /// end, the cosine of its spectrum with the spectrum at the apex (1 = the same spectrum). PeakPoints
    /// is the peak's summed absorbance scaled to 0..1, so both curves share one axis.
    /// </summary>
    public class PeakClarityWrapper
    {
        public PeakClarityWrapper(Peak peak, FixChannel3D channel)
        {
            Peak = peak;
            if (peak == null || channel == null)
                return;

            var top = peak.Points.Top.Time;
            OriginalSpectrX = channel.GetSpectrX();
            OriginalSpectrY = channel.GetSpectrY(top);
            var apex = new Vector(OriginalSpectrY, OriginalSpectrX);

            var begin = channel.TimeToIndex(peak.Points.Begin.Time);
            var end = channel.TimeToIndex(peak.Points.End.Time);
            var peakPoints = new List<Point>();
            var clarityPoints = new List<Point>();
            for (var index = begin; index <= end; index++)
            {
                var time = channel.IndexToTime(index);
                var spectr = channel.GetSpectrY(time);
                if (spectr == null || spectr.Count == 0)
                    continue;
                peakPoints.Add(new Point(time, spectr.Sum()));
                clarityPoints.Add(new Point(time, Vector.Cos(apex, new Vector(spectr, OriginalSpectrX))));
            }

            var max = peakPoints.Count == 0 ? 0 : peakPoints.Max(a => a.Y);
            PeakPoints = max > 0 ? peakPoints.Select(a => new Point(a.X, a.Y / max)).ToList() : peakPoints;
            ClarityPoints = clarityPoints;
        }

        public Peak Peak { get; private set; }

        /// <summary>
        /// The apex spectrum between the given wavelengths (a null bound is no limit), for the DMD
        /// library; null when there is no spectrum in that range.
        /// </summary>
        public SpectrBundle GetLibrarySpectr(double? minWave, double? maxWave)
        {
            if (OriginalSpectrX == null || OriginalSpectrY == null)
                return null;
            var x = new List<double>();
            var y = new List<double>();
            for (var i = 0; i < OriginalSpectrX.Count && i < OriginalSpectrY.Count; i++)
            {
                var wave = OriginalSpectrX[i];
                if (minWave.HasValue && wave < minWave.Value || maxWave.HasValue && wave > maxWave.Value)
                    continue;
                x.Add(wave);
                y.Add(OriginalSpectrY[i]);
            }
            return x.Count == 0 ? null : new SpectrBundle { X = x, Y = y };
        }

        public bool IsValid
        {
            get { return ClarityPoints != null && ClarityPoints.Count > 1; }
        }

        public List<double> OriginalSpectrX { get; private set; }

        public List<double> OriginalSpectrY { get; private set; }

        public List<Point> PeakPoints { get; private set; }

        public List<Point> ClarityPoints { get; private set; }
    }

    /// <summary>
    /// A spectrum: wavelengths X and responses Y.
    /// </summary>
    public class SpectrBundle
    {
        public List<double> X { get; set; }

        public List<double> Y { get; set; }
    }
}
