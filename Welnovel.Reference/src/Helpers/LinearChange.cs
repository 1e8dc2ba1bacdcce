/*
 * Maps a time to a value from a sorted list of (time, value) points. Line is the straight line
 * through two points and converts x to y or back. LinearChange interpolates between neighbouring
 * points and, depending on its extrapolation setting, either extends the end segments or holds the
 * end values. SteppedChange returns the value of the last point at or before the time and caches
 * the interval it found. Both keep their points sorted by time and then by value, and Add skips a
 * pair equal in both.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welnovel.Reference.Helpers
{
    public class Line
    {
        #region Private member variable

        /// <summary>
        /// A point on the line and its slope. The slope is infinite, or NaN, when both points share
        /// the same x.
        /// </summary>
        private readonly double _x, _y, _k;

        #endregion

        #region Private function

        private static double K(double x1, double y1, double x2, double y2)
        {
            return (y2 - y1) / (x2 - x1);
        }

        #endregion

        #region Public function

        public static double X2Y(double x1, double y1, double x2, double y2, double x)
        {
            // Example: through (0,0) and (2,4) the slope is 2, so x = 3 gives (3-0)*2+0 = 6.
            return (x - x1) * K(x1, y1, x2, y2) + y1;
        }

        public double X2Y(double x)
        {
            return (x - _x) * _k + _y;
        }

        public static double Y2X(double x1, double y1, double x2, double y2, double y)
        {
            // Inverse of X2Y: with the same points, y = 6 gives 6/2+0 = 3.
            return (y - y1) / K(x1, y1, x2, y2) + x1;
        }

        public double Y2X(double y)
        {
            return (y - _y) / _k + _x;
        }

        #endregion

        public Line(double x1, double y1, double x2, double y2)
        {
            _x = x1;
            _y = y1;
            _k = K(x1, y1, x2, y2);
        }
    }

    [Serializable]
    public class LinearChange : IEnumerable<KeyValuePair<double, double>>
    {
        #region Private member variable

        private readonly Extrapolation _extrapolation;

        #endregion

        #region Public function

        public double Time2Value(double time)
        {
            // With no points the time itself is returned unchanged.
            if (_pairs.Count <= 0) return time;

            // Const holds the first and last values outside the covered range; any other setting
            // falls through and extends the end segments.
            if (_extrapolation == Extrapolation.Const)
            {
                if (time < _pairs[0].Key)
                    return _pairs[0].Value;
                if (time > _pairs[_pairs.Count - 1].Key)
                    return _pairs[_pairs.Count - 1].Value;
            }

            if (_pairs.Count == 1)
            {
                KeyValuePair<double, double> pair = _pairs[0];
                // A single point defines a line through the origin, so (2,10) maps time 3 to 15.
                // When pair.Key.IsZero() holds, its value is returned as a constant.
                return pair.Key.IsZero() ? pair.Value : Line.X2Y(0, 0, pair.Key, pair.Value, time);
            }

            KeyValuePair<double, double> current = _pairs[0];
            KeyValuePair<double, double> prev = current;
            // The loop stops at the first point later than time, so prev and current bracket it.
            // Times before the first point use the first two points, and times past the last use
            // the last two. Example: with (0,0),(10,100),(20,50), time 15 gives (15-10)*(-5)+100 =
            // 75.
            for (int j = 1; j < _pairs.Count; j++)
            {
                prev = current;
                current = _pairs[j];
                if (current.Key > time)
                    break;
            }

            // Two points at one time make a vertical jump where the slope is undefined. The
            // lower-sorted value applies before that time and the later one from it on.
            if (prev.Key == current.Key)
                return time < current.Key ? prev.Value : current.Value;

            return Line.X2Y(prev.Key, prev.Value, current.Key, current.Value, time);
        }

        public void Clear()
        {
            _pairs.Clear();
        }

        public void Add(double time, double value)
        {
            var pair = new KeyValuePair<double, double>(time, value);
            // BinarySearch is only valid because _pairs stays sorted by the same comparer.
            if (_pairs.BinarySearch(pair, _comparer) >= 0) return;
            _pairs.Add(pair);
            _pairs.Sort(_comparer);
        }

        #endregion

        #region KeyValueComparer

        [Serializable]
        private struct KeyValueComparer : IComparer<KeyValuePair<double, double>>
        {
            public int Compare(KeyValuePair<double, double> pair1, KeyValuePair<double, double> pair2)
            {
                int i = pair1.Key.CompareTo(pair2.Key);
                if (i == 0)
                    i = pair1.Value.CompareTo(pair2.Value);
                return i;
            }
        }

        #endregion

        #region Private member variable

        /// <summary>
        /// Kept sorted by _comparer; Time2Value's forward scan depends on this order.
        /// </summary>
        private readonly List<KeyValuePair<double, double>> _pairs = new List<KeyValuePair<double, double>>();
        private readonly KeyValueComparer _comparer;

        #endregion

        public LinearChange(IEnumerable<KeyValuePair<double, double>> pairs = null, Extrapolation extrapolation = Extrapolation.Line)
        {
            if (pairs != null)
            {
                foreach (KeyValuePair<double, double> pair in pairs)
                    if (_pairs.BinarySearch(pair, _comparer) < 0)
                        _pairs.Add(pair);
                _pairs.Sort(_comparer);
            }
            _extrapolation = extrapolation;
        }

        #region Implementation of IEnumerable

        /// <summary>
        /// Points are enumerated in sorted order.
        /// </summary>
        IEnumerator<KeyValuePair<double, double>> IEnumerable<KeyValuePair<double, double>>.GetEnumerator() { return _pairs.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return ((IEnumerable<KeyValuePair<double, double>>)this).GetEnumerator(); }

        #endregion
    }

    [Serializable]
    public class SteppedChange<TValue> : IEnumerable<KeyValuePair<double, TValue>>
    {
        /// <summary>
        /// Ties in time are ordered by value only when TValue implements IComparable&lt;TValue&gt;.
        /// Otherwise two points at one time compare equal, and Add keeps only the first.
        /// </summary>
        [Serializable]
        private struct KeyValueComparer : IComparer<KeyValuePair<double, TValue>>
        {
            public int Compare(KeyValuePair<double, TValue> pair1, KeyValuePair<double, TValue> pair2)
            {
                int i = pair1.Key.CompareTo(pair2.Key);
                if (i == 0)
                {
                    var val = pair1.Value as IComparable<TValue>;
                    if (val != null) i = val.CompareTo(pair2.Value);
                }
                return i;
            }
        }

        #region Caching

        /// <summary>
        /// Holds the half-open interval [BeginTime, EndTime) over which Value applies, as found by
        /// the last lookup.
        /// </summary>
        [Serializable]
        private struct Cache
        {
            public double BeginTime, EndTime;
            public TValue DefValue, Value;
            public void Init(bool empty = true)
            {
                // Init(true) makes an empty interval (MaxValue to -MaxValue) so the next lookup
                // misses. Init(false) makes the widest interval (MinValue to MaxValue) before a
                // scan narrows it.
                BeginTime = empty ? double.MaxValue : double.MinValue;
                EndTime = -BeginTime;
                Value = DefValue;
            }
        }

        #endregion

        #region Private member variable

        private readonly List<KeyValuePair<double, TValue>> _pairs = new List<KeyValuePair<double, TValue>>();
        private readonly KeyValueComparer _comparer;

        private Cache _cache;

        #endregion

        #region Public function

        public TValue Time2Value(double time)
        {
            // A hit skips the scan. Add and Clear reset the cache, so it never outlives a change
            // to the points.
            if (_cache.BeginTime <= time && time < _cache.EndTime)
                return _cache.Value;

            _cache.Init(false);
            // Example with points (0,1) and (10,2): time 5 caches [0,10) with value 1; time -1
            // caches DefValue over [MinValue,0); time 20 caches 2 over [10,MaxValue).
            foreach (KeyValuePair<double, TValue> pair in _pairs)
            {
                if (pair.Key <= time)
                {
                    _cache.BeginTime = pair.Key;
                    _cache.Value = pair.Value;
                }
                else
                {
                    _cache.EndTime = pair.Key;
                    break;
                }
            }
            return _cache.Value;
        }

        public void Clear()
        {
            _pairs.Clear();
            _cache.Init();
        }

        public void Add(double time, TValue value)
        {
            var pair = new KeyValuePair<double, TValue>(time, value);
            if (_pairs.BinarySearch(pair, _comparer) >= 0) return;
            _pairs.Add(pair);
            _pairs.Sort(_comparer);
            _cache.Init();
        }

        #endregion

        public SteppedChange(IEnumerable<KeyValuePair<double, TValue>> pairs = null, TValue defValue = default(TValue))
        {
            if (pairs != null)
            {
                foreach (KeyValuePair<double, TValue> pair in pairs)
                    if (_pairs.BinarySearch(pair, _comparer) < 0)
                        _pairs.Add(pair);
                _pairs.Sort(_comparer);
            }
            // DefValue is set before Init, which copies it into Value for times before the first
            // point.
            _cache.DefValue = defValue;
            _cache.Init();
        }

        #region Implementation of IEnumerable

        IEnumerator<KeyValuePair<double, TValue>> IEnumerable<KeyValuePair<double, TValue>>.GetEnumerator() { return _pairs.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return _pairs.GetEnumerator(); }

        #endregion
    }
}
