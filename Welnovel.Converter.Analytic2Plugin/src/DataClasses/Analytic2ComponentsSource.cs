/*
 * Exposes a Firebird reader as a sequence of component rows, yielding the same reader object once
 * per row read. A null parentResult gives an empty sequence, and any other non-reader value fails
 * the cast in the constructor.
 */
using System.Collections;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    internal class Analytic2ComponentsSource : IEnumerable<object>
    {
        private readonly FbDataReader _reader;

        public Analytic2ComponentsSource(object source, object parentResult)
        {

            _reader = (FbDataReader)parentResult;
        }

        public IEnumerator<object> GetEnumerator()
        {
            if (_reader == null)
            {
                yield break;
            }
            while (_reader.Read())
            {
                yield return _reader;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
