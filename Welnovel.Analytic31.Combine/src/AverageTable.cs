/*
 * Collects per-chromatogram values for a set of chromatograms into rows, one row per fraction
 * name. Each row is an AvgFraction with one slot per chromatogram. A value is placed in its slot
 * by the chromatogram uid's position in the uid list given to the constructor, so the uid and
 * number lists must be given in the same order. A row must be created with AddFraction before
 * SetValue writes to it. Enumerating the table yields the rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class AverageTable<T> : IEnumerable<AvgFraction<T>> where T : DistCommonFraction
    {
        private readonly string[] _chromatogramUids;
        private readonly int[] _chromatogramNumbers;

        /// <summary>
        /// Addresses one cell: the fraction name selects the row and the chromatogram uid selects
        /// the column.
        /// </summary>
        public readonly struct ChromatogramFractionKey
        {
            public string FractionName { get; }
            public string ChromatogramUid { get; }

            public ChromatogramFractionKey(string fractionName, string chromatogramUid)
            {
                FractionName = fractionName;
                ChromatogramUid = chromatogramUid;
            }
        }

        /// <summary>
        /// Rows keyed by fraction name, so each name can occur only once per table.
        /// </summary>
        private readonly Dictionary<string, AvgFraction<T>> _rows = new Dictionary<string, AvgFraction<T>>();

        public AverageTable(string tableName,
            string channelCompositionId,
            IEnumerable<string> chromatogramUids,
            IEnumerable<int> chromatogramNumbers)
        {
            TableName = tableName;
            ChannelCompositionId = channelCompositionId;
            // Copied into arrays so that SetValue can turn a uid into a fixed column index.
            _chromatogramUids = chromatogramUids.ToArray();
            _chromatogramNumbers = chromatogramNumbers.ToArray();
        }

        public AvgFraction<T> AddFraction(string fractionName, int valuesCount)
        {
            var curFraction = new AvgFraction<T>(fractionName, valuesCount);
            // Dictionary.Add throws on a duplicate name, so callers check ContainsFraction first.
            _rows.Add(fractionName, curFraction);
            return curFraction;
        }

        public bool ContainsFraction(string fractionName)
        {
            return _rows.ContainsKey(fractionName);
        }

        public string TableName { get; }

        public string ChannelCompositionId { get; }

        public IEnumerable<string> ChromatogramUids => _chromatogramUids;

        public IEnumerable<int> ChromatogramNumbers => _chromatogramNumbers;

        public void SetValue(ChromatogramFractionKey key, T chrFraction)
        {
            // The column is the uid's index in constructor order; for example, with uids [u1, u2,
            // u3], u2 goes to slot 1. A fraction name with no row makes the dictionary indexer
            // throw KeyNotFoundException.
            var index = Array.IndexOf(_chromatogramUids, key.ChromatogramUid);
            _rows[key.FractionName].SetValue(index, chrFraction);
        }

        public IEnumerator<AvgFraction<T>> GetEnumerator()
        {
            return _rows.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
