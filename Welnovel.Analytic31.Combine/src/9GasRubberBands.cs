/*
 * Maps one quantity to another by piecewise-linear interpolation over points kept sorted by First.
 * Add re-sorts the whole list after each point, First2Second reads it back, and Clear empties it,
 * after which First2Second returns its input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class RubberBandPoint
    {
        public double First { get; set; }
        public double Second { get; set; }
    }

    public class GasRubberBand
    {
        private readonly List<RubberBandPoint> _list = new List<RubberBandPoint>();

        public void Add(RubberBandPoint rubberBandPoint)
        {
            this._list.Add(rubberBandPoint);
            // Keeping the list ascending by First, ties by Second, is what the segment search in
            // First2Second relies on. The epsilon test is true only for a difference of exactly
            // zero.
            this._list.Sort((b1, b2) =>
                                {
                                    var delta = b1.First - b2.First;
                                    if (Math.Abs(delta - 0) < double.Epsilon)
                                        delta = b1.Second - b2.Second;
                                    return delta < 0 ? -1 : (delta > 0 ? 1 : 0);
                                });
        }

        public void Add(double first, double second)
        {
            Add(new RubberBandPoint
            {
                First = first,
                Second = second
            });
        }

        public void Clear()
        {
            _list.Clear();
        }

        public double First2Second(double first, bool extrapolation = true)
        {

            var p1 = new RubberBandPoint();
            // With no points the input passes through unchanged.
            if (!_list.Any())
                return first;
            // Without extrapolation, inputs at or beyond either end take that end point's Second,
            // e.g. points (0, 0) and (10, 100) give 100 for 15. A single point answers every input
            // here.
            if (this._list.Any() && extrapolation == false)
            {
                p1 = this._list[0];
                if (first <= p1.First)
                    return p1.Second;
                p1 = this._list[this._list.Count - 1];
                if (first >= p1.First)
                    return p1.Second;
            }

            // One point with extrapolation uses the line through the origin and that point, e.g.
            // (10, 20) maps 5 to 10; a point with First 0 gives 0 for every input because
            // GasLineEquation then sets the slope to 0.
            if (_list.Count == 1)
            {
                p1 = _list[0];
                var ww = new GasLineEquation(0, 0, p1.First, p1.Second);
                return ww.X2Y(first);
            }

            // The segment ends at the first point past the input, or at the last point if none is
            // past it, so inputs beyond either end extrapolate along the outer segment. For (0,
            // 0), (10, 100), (20, 300): 15 gives 200, 25 gives 400 and -5 gives -50.
            var pEndIndex = _list.Count - 1;
            for (int i = 1; i < _list.Count; i++)
            {
                var pp = _list[i];
                if (pp.First > first)
                {
                    pEndIndex = i;
                    break;
                }
            }
            var pBeginIndex = pEndIndex - 1;
            p1 = this._list[pBeginIndex];
            var l = new GasLineEquation(p1.First, p1.Second, this._list[pEndIndex].First,
                                        this._list[pEndIndex].Second);

            return l.X2Y(first);
        }
    }
}
