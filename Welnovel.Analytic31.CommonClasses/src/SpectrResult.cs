/*
 * Stores full-spectrum points with their info and a running maximum, and builds a text summary.
 * Max starts as NaN, SetMax folds values into it, and GetText appends that height after the info
 * text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.CommonClasses.Properties;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Результат полного спектра: точки и информация о спектре
    /// </summary>
    public class SpectrResult
    {
        /// <summary>
        /// Флаг того, что спектр центроидный
        /// </summary>
        public bool IsCentroid { get; private set; }

        public SpectrResult(bool isCentroid, int count = 2)
        {
            Points = new List<SpectrPoint>(count);
            Info = SpectrResultInfo.Create();
            IsCentroid = isCentroid;
            // NaN marks that no maximum has been set yet, and SetMax relies on that.
            Max = double.NaN;
        }

        /// <summary>
        /// Takes the centroid flag and capacity from the source, copies Signal through SpectrInfo's
        /// constructor and adds each noise entry, but leaves Points empty and Max as NaN.
        /// </summary>
        public SpectrResult(SpectrResult spectr):this(spectr.IsCentroid, spectr.Points.Count)
        {
            Info.Signal = new SpectrInfo(spectr.Info.Signal);
            foreach (var noise in spectr.Info.Noise)
                Info.Noise.Add(noise);
        }

        /// <summary>
        /// Максимальное значение
        /// </summary>
        public double Max { get; private set; }

        /// <summary>
        /// Устанавливает максимальное значение
        /// </summary>
        public void SetMax(double value)
        {
            // The first call takes the value as is, and later calls keep the larger one:
            // SetMax(3), SetMax(5), SetMax(4) leaves 5.
            Max = double.IsNaN(Max) ? value : System.Math.Max(Max, value);
        }

        /// <summary>
        /// Точки на графике спектра
        /// </summary>
        public List<SpectrPoint> Points { get; set; }

        /// <summary>
        /// Информация о спектре
        /// </summary>
        public SpectrResultInfo Info { get; set; }

        public bool IsEmpty => Points == null || !Points.Any();

        public static string GetText(SpectrResult spectrResult)
        {
            var s = spectrResult;
			var result = new StringBuilder();
			char ch = Utils.NBSP;
			string maxString = Resources.SpectrResult_GetText_Высота_;
            result.Append(SpectrResultInfo.GetText(s.Info));
            result.Append($" {maxString}:{ch}");
            // Two decimals in invariant culture, so the separator is a dot; an unset Max prints as
            // NaN.
            result.Append(string.Format(CultureInfo.InvariantCulture, "{0:F2}", s.Max));
            return result.ToString();
        }
    }
}
