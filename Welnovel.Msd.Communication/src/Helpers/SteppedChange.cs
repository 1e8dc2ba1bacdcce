/*
 * Maps a time to the value of the latest pair whose time is at or before it, which makes a step
 * function over pairs kept sorted by time. A time before the first pair gives the default value.
 * Time2Value caches the last interval it found, [BeginTime, EndTime), together with its value, so
 * repeated queries inside that interval skip the scan. Add and Clear reset the cache to an empty
 * interval.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welnovel.Msd.Communication.Helpers
{
    [Serializable]
    public class SteppedChange<TValue> : IEnumerable<KeyValuePair<Double, TValue>>
    {
        private readonly List<KeyValuePair<Double, TValue>> _pairs = new List<KeyValuePair<Double, TValue>>();
        private Cache _cache;

        private struct Cache
        {
            public Double BeginTime;
            public Double EndTime;
            public TValue DefValue;
            public TValue Value;

            public void Init(Boolean empty = true)
            {
                // An empty cache gets BeginTime MaxValue and EndTime -MaxValue, an interval no
                // time can fall in. Init(false) gives the full range from MinValue to MaxValue,
                // which the scan then narrows.
                BeginTime = empty ? Double.MaxValue : Double.MinValue;
                EndTime = -BeginTime;
                Value = DefValue;
            }
        }

        public TValue Time2Value(Double time)
        {
            if (_cache.BeginTime <= time && time < _cache.EndTime)
            {
                return _cache.Value;
            }

            // With pairs (1,a),(5,b) and time 3, the scan caches BeginTime 1, value a and EndTime
            // 5. A time of 0 caches [MinValue, 1) with the default value.
            _cache.Init(false);
            foreach (var pair in _pairs)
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

        private static Int32 CompareByTime(KeyValuePair<Double, TValue> pair1, KeyValuePair<Double, TValue> pair2)
        {
            var r = pair1.Key.CompareTo(pair2.Key);
            if (r == 0)
            {
                // Pairs with equal times are ordered by value only when TValue implements
                // IComparable<TValue>, and the last of them in sorted order wins in Time2Value.
                var comparable = pair1.Value as IComparable<TValue>;
                if (comparable != null)
                {
                    r = comparable.CompareTo(pair2.Value);
                }
            }

            return r;
        }

        public void Add(Double time, TValue value)
        {
            _pairs.Add(new KeyValuePair<Double, TValue>(time, value));
            _pairs.Sort(CompareByTime);
            _cache.Init();
        }

        public SteppedChange(IEnumerable<KeyValuePair<Double, TValue>> pairs = null, TValue defValue = default(TValue))
        {
            if (pairs != null)
            {
                _pairs.AddRange(pairs);
                _pairs.Sort(CompareByTime);
            }

            // DefValue has to be set before Init, which copies it into Value.
            _cache.DefValue = defValue;
            _cache.Init();
        }

        IEnumerator<KeyValuePair<Double, TValue>> IEnumerable<KeyValuePair<Double, TValue>>.GetEnumerator()
        {
            return _pairs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<Double, TValue>>)this).GetEnumerator();
        }
    }
}
