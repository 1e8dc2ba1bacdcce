/*
 * Holds the options for drawing one chart: size, time range and split, axis labels, a peak,
 * display flags, render mode and axis limits. It has no logic of its own; callers set and read
 * every property.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.ReportHelper
{
    public class ChartSettings
    {
        public double Width { get; set; }

        public double Height { get; set; }

        public double Begin { get; set; }

        public double End { get; set; }

        public double SplitForTime { get; set; }

        public string LabelX { get; set; }

        public string LabelY { get; set; }

        public Peak Peak { get; set; }

        public bool Is3D { get; set; }

        public bool IsSkipMaxY { get; set; }

        public bool IsNeedBorder { get; set; }

        public bool IsCaprionUnnamed { get; set; }

        public ChartRenderMode RenderMode { get; set; }

        /// <summary>
        /// The axis limits start as NaN rather than 0, so an unset limit can be told apart from a
        /// real zero limit.
        /// </summary>
        public double MinX { get; set; } = double.NaN;

        public double MaxX { get; set; } = double.NaN;

        public double MinY { get; set; } = double.NaN;

        public double MaxY { get; set; } = double.NaN;
    }
}
