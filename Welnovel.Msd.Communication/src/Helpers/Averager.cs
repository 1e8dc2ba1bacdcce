/*
 * Keeps a moving average over the most recent values in a fixed-size ring buffer.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Msd.Communication.Helpers
{
    public class Averager
    {
        private readonly List<double> _list;
        private int _index;

        public double Average { get { return _list.Count > 0 ? _list.Average() : 0; } }

        public void Add(double value)
        {
            // The list grows up to its initial capacity and then overwrites the oldest slot. With
            // capacity 3, the fourth Add replaces the first value because _index has wrapped to 0.
            if (_list.Count < _list.Capacity)
            {
                _list.Add(value);
            }
            else
            {
                _list[_index] = value;
            }

            _index += 1;
            _index %= _list.Capacity;
        }

        public Averager(int capacity)
        {
            _list = new List<double>(capacity);
        }
    }
}
