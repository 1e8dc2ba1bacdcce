/*
 * Maps a time to a value by piecewise-linear interpolation over time/value pairs kept sorted by
 * time and then by value. Two pairs with the same time but different values form a vertical step.
 * Outside the range of the pairs, the value either continues along the nearest segment or is held
 * at the end value, depending on the chosen Extrapolation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welnovel.Msd.Communication.Helpers
{
    [Serializable]
    public class LinearChange : IEnumerable<KeyValuePair<Double, Double>>
    {
        private readonly List<KeyValuePair<Double, Double>> _pairs = new List<KeyValuePair<Double, Double>>();
        private readonly Extrapolation _extrapolation;
        private readonly KeyValueComparer _comparer;

        [Serializable]
        private struct KeyValueComparer : IComparer<KeyValuePair<Double, Double>>
        {
            public Int32 Compare(KeyValuePair<Double, Double> pair1, KeyValuePair<Double, Double> pair2)
            {
                var r = pair1.Key.CompareTo(pair2.Key);
                if (r == 0)
                {
                    r = pair1.Value.CompareTo(pair2.Value);
                }

                return r;
            }
        }

        public Double Time2Value(Double time)
        {
            if (_pairs.Count <= 0)
            {
                // With no pairs the mapping is the identity and returns the time itself.
                return time;
            }

            if (_extrapolation == Extrapolation.Const)
            {
                var p = _pairs[0];
                if (time < p.Key)
                {
                    return p.Value;
                }

                p = _pairs[_pairs.Count - 1];
                if (time > p.Key)
                {
                    return p.Value;
                }
            }

            if (_pairs.Count == 1)
            {
                var p = _pairs[0];
                // A single pair defines a line through the origin, so (2, 10) maps time 3 to 15.
                // If IsZero holds for its time, its value is returned for every time.
                return p.Key.IsZero() ? p.Value : Line.X2Y(0, 0, p.Key, p.Value, time);
            }

            KeyValuePair<Double, Double> pre;
            var cur = pre = _pairs[0];
            // The loop stops at the first pair later than time and leaves pre on the pair before
            // it. With pairs (0,0),(10,100),(20,0) and time 15, pre is (10,100) and cur is (20,0),
            // which gives 50. Times below or above every pair use the first or last segment.
            for (var i = 1; i < _pairs.Count; i++)
            {
                pre = cur;
                cur = _pairs[i];
                if (cur.Key > time)
                {
                    break;
                }
            }

            // Equal times mark a step. Earlier times take the earlier value and times at or after
            // the step take the later one, which avoids an infinite slope in Line.
            if (pre.Key == cur.Key)
            {
                return time < cur.Key ? pre.Value : cur.Value;
            }

            return Line.X2Y(pre.Key, pre.Value, cur.Key, cur.Value, time);
        }

        public void Clear()
        {
            _pairs.Clear();
        }

        public void Add(Double time, Double value)
        {
            var newPair = new KeyValuePair<Double, Double>(time, value);
            // The comparer looks at both time and value, so only an exact duplicate pair is found
            // here and skipped.
            if (_pairs.BinarySearch(newPair, _comparer) >= 0)
            {
                return;
            }
            _pairs.Add(newPair);
            // Sorting after each insert keeps the order that BinarySearch and Time2Value depend
            // on.
            _pairs.Sort(_comparer);
        }

        public LinearChange(IEnumerable<KeyValuePair<Double, Double>> pairs = null, Extrapolation extrapolation = Extrapolation.Line)
        {
            if (pairs != null)
            {
                foreach (var p in pairs)
                {
                    if (_pairs.BinarySearch(p, _comparer) < 0)
                    {
                        _pairs.Add(p);
                    }
                }
                _pairs.Sort(_comparer);
            }

            _extrapolation = extrapolation;
        }

        IEnumerator<KeyValuePair<Double, Double>> IEnumerable<KeyValuePair<Double, Double>>.GetEnumerator()
        {
            return _pairs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<Double, Double>>)this).GetEnumerator();
        }
    }
}
