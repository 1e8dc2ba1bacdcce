/*
 * Finds peaks in a sampled curve by sliding a least-squares line over the last few points and
 * watching its slope, then measures them. FindPeaks feeds normalized samples into a LinearWindow
 * and runs a three-stage state machine on the slope K against FindPeakParams thresholds. It snaps
 * each border to the lowest sample in the window, then locates each peak's top and levels its
 * borders. CalcArea integrates a found peak above the straight line joining its borders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.SearchResult.Common;


namespace Welnovel.A4MSD.SearchResult.Utils
{
	public static class MSDIntegrationUtils
    {
        /// <summary>
        /// xFunc maps a sample index to x, and multX scales x only for the slope fit; the returned
        /// points use unscaled xFunc values and raw y. Empty input gives an empty array.
        /// </summary>
        public static MSDMassPeak[] FindPeaks
            (IList<double> y, Func<int, double> xFunc, double multX, 
            FindPeakParams findParams)
        {
            if (y.Count == 0)
                return new MSDMassPeak[]{};
            var maxY = y.Max();
            // Scaling by 1/max makes the largest sample 1, so the slope thresholds do not depend
            // on the signal's intensity units.
            double f = 1.0/maxY;
            LinearWindow window = new LinearWindow(findParams.PointCount);
            var peaks = new List<MSDMassPeak>();
            MSDMassPeak peak = null;
            PeakStage state = PeakStage.FindBegin;
            // Maps the window's lowest point back to a sample index. Example: PointCount 4 and j =
            // 10 put samples 7..10 in the window; a minimum at position 1 gives 10 - (4 - 1 - 1) =
            // 8.
            Func<int, int> offset = curIndex => 
                curIndex - (findParams.PointCount - MinYIndex(window.EnumerateArray()) - 1);
            // The guard is needed because the FindEnd branch uses continue, which re-examines the
            // same j; without it that sample would enter the window twice.
            int lastConvertIndex = -1, j = 0;
            while (j < y.Count)
            {
                double x = xFunc(j);
                if (j != lastConvertIndex)
                {
                    window.AddPoint(x*multX, y[j]*f);
                    lastConvertIndex = j;
                }

                if (window.IsFilled)
                {
                    switch (state)
                    {
                        case PeakStage.FindBegin:
                            // A slope above Start (0.0005 by default) marks a rise; the begin
                            // snaps to the lowest sample in the window.
                            if (window.K > findParams.Start)
                            {
                                int beginIndex = offset(j);
                                peak = new MSDMassPeak
                                           {
                                               Begin = new Point(xFunc(beginIndex), y[beginIndex]),
                                               BeginIndex = beginIndex,
                                           };
                                state = PeakStage.FindTop;
                            }
                            break;
                            case PeakStage.FindTop:
                                // A slope below End (-0.0005 by default) means the curve is now
                                // falling past its top.
                                if (window.K < findParams.End)
                                {
                                    state = PeakStage.FindEnd;
                                }
                            break;
                        case PeakStage.FindEnd:
                            // The slope has climbed back above End, so the descent has flattened.
                            // The peak ends at the window's lowest sample, and continue re-runs
                            // this same j under FindBegin, so a new peak can start at once.
                            if (window.K > findParams.End)
                            {
                                int endIndex = offset(j);
                                peak.End = new Point(xFunc(endIndex), y[endIndex]);
                                peak.EndIndex = endIndex;
                                state = PeakStage.FindBegin;
                                peaks.Add(peak);
                                continue;
                            }
                            break;
                    }
                }
                j++;
            }

            // A peak still descending when data runs out is closed at the last sample if that lies
            // after its begin; a peak still in FindTop is dropped.
            if (state == PeakStage.FindEnd)
            {
                int endIndex = y.Count - 1;
                if (endIndex > peak.BeginIndex)
                {
                    peak.End = new Point(xFunc(endIndex), y[endIndex]);
                    peak.EndIndex = endIndex;
                    peaks.Add(peak);
                }
            }

            foreach (var p in peaks)
            {
                FindTopAndCorrectBorder(p, y, xFunc);
            }
            return peaks.ToArray();
       }

        private static List<MSDMassPeak> FilterPeaks(List<MSDMassPeak> source, double maxHeightAttitude)
        {
            var newPeaks = new List<MSDMassPeak>();
            MSDMassPeak prevPeak = null;
            double prevPeakHeight = -1;
            foreach (var p in source)
            {
                if (prevPeak == null)
                {
                    newPeaks.Add(p);
                }
                else
                {
                    double div = Math.Max(prevPeakHeight, p.Top.Y)/Math.Min(prevPeakHeight, p.Top.Y);
                    if (prevPeak.EndIndex == p.BeginIndex && div < maxHeightAttitude)
                    {
                        prevPeak.EndIndex = p.EndIndex;
                        prevPeak.End = p.End;
                        continue;
                    }
                    else
                    {
                        newPeaks.Add(p);
                    }
                }
                prevPeak = p;
                prevPeakHeight = prevPeak.Top.Y;
            }
            return newPeaks;
        }

        /// <summary>
        /// Returns the position, oldest first, of the lowest Y; ties keep the earliest position,
        /// and an empty sequence gives -1.
        /// </summary>
        private static int MinYIndex(IEnumerable<Point> points)
        {
            var minIndex = -1;
            var minPoint = new Point();
            var index = 0;
            foreach (var p in points)
            {
                if (minIndex < 0 || minPoint.Y > p.Y)
                {
                    minIndex = index;
                    minPoint = p;
                }
                index++;
            }
            return minIndex;
        }

        /// <summary>
        /// The top is the first maximum in the inclusive index range. The higher border is then
        /// lowered to the lower one's Y: Begin.Y 100 and End.Y 40 make Begin (x, 40). Neither
        /// BeginIndex nor EndIndex moves.
        /// </summary>
        private static void FindTopAndCorrectBorder(MSDMassPeak peak, IList<double> y, Func<int, double> xFunc)
        {
            int topIndex = -1;
            for (int i = peak.BeginIndex; i <= peak.EndIndex; i++)
            {
                if (topIndex < 0 || y[topIndex] < y[i])
                {
                    topIndex = i;
                }
            }
            peak.Top = new Point(xFunc(topIndex), y[topIndex]);
            if (peak.Begin.Y < peak.End.Y)
            {
                peak.End = new Point(peak.End.X, peak.Begin.Y);
            }
            else
            {
                peak.Begin = new Point(peak.Begin.X, peak.End.Y);
            }
        }

        /// <summary>
        /// Sums only the positive excess of each sample over the line between Begin and End, then
        /// divides by freq. Example: excesses 2, 5 and 3 with freq 2 give an area of 5. indexToTime
        /// should match the xFunc that produced Begin and End.
        /// </summary>
        public static void CalcArea(MSDMassPeak msdMassPeak, IList<double> y, Func<int, double> indexToTime, double freq)
        {
            var line = new Line(msdMassPeak.Begin.X, 
                msdMassPeak.Begin.Y,
                msdMassPeak.End.X,
                msdMassPeak.End.Y);
            double area = 0;
            for (int i = msdMassPeak.BeginIndex; i <= msdMassPeak.EndIndex; i++)
            {
                double ey = y[i] - line.X2Y(indexToTime(i));
                if (ey > 0)
                    area += ey;
            }
            msdMassPeak.Area = area/freq;
        }
    }

    /// <summary>
    /// The slope thresholds are in normalized-y units per x·multX unit.
    /// </summary>
    public class FindPeakParams
    {
        public FindPeakParams()
        {
            PointCount = 4;
            Start = 0.0005;
            End = -0.0005;
        }

        public int PointCount { get; set; }

        public double Start { get; set; }

        public double End
        {
            get; set; 
        }
    }

    /// <summary>
    /// A fixed-size ring of the most recent points that keeps running sums, so each AddPoint
    /// updates the least-squares line in constant time instead of refitting every point.
    /// </summary>
    public class LinearWindow
    {
        private readonly Point[] _window;

        private int _pos;

        private int _totalPoints;

        public LinearWindow(int pointCount)
        {
            _window = new Point[pointCount];
            _pos = -1;
            _totalPoints = 0;
        }

        public bool IsFilled
        {
            get { return _totalPoints >= _window.Length; }
        }

        public double K { get; private set; }

        public double B { get; private set; }

        /// <summary>
        /// Once the ring is full, the slot about to be overwritten holds the oldest point, and its
        /// terms are subtracted first. On the PointCount-th add nothing is removed; the sums are
        /// then complete, and K and B are computed for the first time.
        /// </summary>
        public void AddPoint(double x, double y)
        {
            var newPos = (_pos + 1) % _window.Length;
            if (IsFilled)
            {
                var removedPoint = _window[newPos];
                _exy -= removedPoint.X * removedPoint.Y;
                _ex -= removedPoint.X;
                _ey -= removedPoint.Y;
                _exx -= removedPoint.X * removedPoint.X;
            }

            _totalPoints++;
            _exy += x*y;
            _ex += x;
            _ey += y;
            _exx += x*x;
            if (IsFilled)
            {
                // Least-squares fit. Example: points (0,0), (1,1), (2,2) and (3,3) give Σx 6, Σy
                // 6, Σxy 14 and Σxx 14, so d = 56 - 36 = 20, K = (56 - 36)/20 = 1 and B = (84 -
                // 84)/20 = 0.
                var d = _window.Length*_exx - _ex*_ex;
                K = (_window.Length*_exy - _ex*_ey)/d;
                B = (_ey*_exx - _ex*_exy)/d;
            }
            _window[newPos] = new Point(x, y);
            _pos = newPos;
        }

        /// <summary>
        /// These sums cover exactly the points currently in the ring.
        /// </summary>
        private double _exy = 0;
        private double _ex = 0;
        private double _ey = 0;
        private double _exx = 0;

        /// <summary>
        /// Yields oldest to newest, starting just after the newest slot. Before the ring fills,
        /// empty slots yield default (0,0) points.
        /// </summary>
        public IEnumerable<Point> EnumerateArray()
        {
            for (var i = 1; i <= _window.Length; i++)
            {
                yield return _window[(_pos + i)%_window.Length];
            }
        }

        
    }

    /// <summary>
    /// Пик на масс-хроматограмме
    /// </summary>
    public class MSDMassPeak
    {
        /// <summary>
        /// Масса
        /// </summary>
        public double Mass { get; set; }

        /// <summary>
        /// Площадь
        /// </summary>
        public double Area { get; set; }

        /// <summary>
        /// Индекс начала
        /// </summary>
        public int BeginIndex { get; set; }

        /// <summary>
        /// Индекс окончания
        /// </summary>
        public int EndIndex { get; set; }

        /// <summary>
        /// Начало
        /// </summary>
        public Point Begin
        {
            // After FindPeaks, Begin.Y and End.Y are equal, while Begin.X and End.X keep their
            // border samples' x values.
            get; set;
        }

        /// <summary>
        /// Вершина
        /// </summary>
        public Point Top
        {
            get; set;
        }

        /// <summary>
        /// Конец
        /// </summary>
        public Point End
        {
            get; set;
        }
    }

    public struct Point
    {
        /// <summary>
        /// Chaining to this() zero-initializes the struct so the auto-property setters can run in
        /// the constructor.
        /// </summary>
        public Point(double x, double y): this()
        {
            X = x;
            Y = y;
        }

        public double X
        {
            get;
            set;
        }

        public double Y
        {
            get; set;
        }
    }
}
