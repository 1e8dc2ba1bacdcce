/*
 * Loads the peaks of one injection from an Analytic 2.x Firebird database. SelfFromNative queries
 * Tbl_Peaks through the data pack's provider and returns the reader. GetSources then wraps that
 * reader so it can be walked row by row, and GetNewElement supplies an Analytic2Peak for each
 * element. Writing does nothing beyond passing the parent result on.
 */
using System;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    class Analytic2Peaks : PeaksBase
    {
        protected override ElementBase GetNewElement()
        {
            return new Analytic2Peak();
        }
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                return parentResult;
                
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{9F12C18A-EC22-489F-9109-A8F2F1B584B3}");
            }
            return null;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                // A source of any other type throws; the catch below logs it, so the method
                // returns null instead of a reader.
                if (!(source is Analytic2ProjectDataPack))
                    throw new Exception("Source must be the string type. {AA016AF9-1466-4E74-96EE-F8CD4F0FD7EE}");
                return ((Analytic2ProjectDataPack)source).Provider.GetReader(GetQueryString(((Analytic2ProjectDataPack)source).InjectionId), GetParent<ChromatogramBase>());
            }
            catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{EAAF038A-0B6E-4415-9073-97BE91AB7F8E}");
            }
            return null;
        }

        protected string GetQueryString(string channelId)
        {
            // Peaks are matched on ChannelID using the injection id, with single quotes doubled
            // for the SQL literal and null treated as empty.
            return string.Format("SELECT * FROM Tbl_Peaks WHERE ChannelID = '{0}'", (channelId ?? "").Replace("'", "''"));
        }

        public override IEnumerable<object> GetSources(object source, object parentResult)
        {
            return new Analytic2PeaksSources(parentResult as FbDataReader);
        }
    }

    /// <summary>
    /// Forward-only view over a data reader. Each step calls Read and yields the same reader
    /// instance, so a consumer must take the row's values before advancing, and the sequence can be
    /// walked only once.
    /// </summary>
    public class Analytic2PeaksSources : IEnumerable<object>
    {
        private readonly FbDataReader _reader;

        public Analytic2PeaksSources(FbDataReader reader)
        {
            _reader = reader;
        }

        public IEnumerator<object> GetEnumerator()
        {
            while (_reader.Read()) yield return _reader;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
