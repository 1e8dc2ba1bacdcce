/*
 * Turns a Firebird reader passed as parentResult into a sequence of rows. Each step yields the
 * same reader advanced to the next row, so a consumer must read its columns before moving on. A
 * null or closed reader yields nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    internal class Analytic2ChannelsSources : IEnumerable<object>
    {
        private readonly FbDataReader _reader;

        public Analytic2ChannelsSources(object source, object parentResult)
        {
            _reader = parentResult as FbDataReader;
        }

        public IEnumerator<object> GetEnumerator()
        {
            if (_reader == null)
                yield break;
            while (!_reader.IsClosed && _reader.Read())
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
