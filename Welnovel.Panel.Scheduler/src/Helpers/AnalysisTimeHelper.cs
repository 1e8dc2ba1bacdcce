/*
 * Reads per-channel analysis times from the instrument settings stored with a method's package and
 * caches them by method name. GetAnalysisTime builds the seven-slot array on the first request for
 * a method. Later calls reuse that array until Reset drops the entry, so the next call reads the
 * package again.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Xml;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.Helpers
{
    internal static class AnalysisTimeHelper
    {
        private static readonly ConcurrentDictionary<string, double[]> AnalysisTimes =
            new ConcurrentDictionary<string, double[]>();

        public static double GetAnalysisTime(string method, int startChannel)
        {
            if (string.IsNullOrEmpty(method))
            {
                return 0.0;
            }
            // startChannel is 1-based: channel 1 reads slot 0 and channel 7 reads slot 6, and any
            // other value throws from the array index. An empty method name returns 0 before any
            // lookup, so the channel is not checked in that case.
            return AnalysisTimes.GetOrAdd(method, GetAnalysisTimes)[startChannel - 1];
        }

        private static double[] GetAnalysisTimes(string method)
        {
            // Slots stay 0.0 when the package is missing, and that all-zero result is also cached
            // until Reset; they also stay 0.0 for any channel that has no AnalysisTime parameter.
            var analysisTimes = Enumerable.Repeat(0.0, 7).ToArray();
            var bookPackage = MethodHelper.GetPackage(method);
            if (bookPackage == null)
            {
                return analysisTimes;
            }
            var instrument = new Params();
            var paramInfos = new ParamInfos();
            Serializer.Deserialize(instrument, XmlReader.Create(new StringReader(bookPackage.Chromatogram.InstrumentXml),
                new XmlReaderSettings { CheckCharacters = false }), paramInfos, null);
            for (int i = 0; i < analysisTimes.Length; i++)
            {
                var paramName = instrument["H", i + 1, "AnalysisTime"];
                if (paramName != null)
                {
                    analysisTimes[i] = paramName.GetValue<double>(p => p.Assigned);
                }
            }
            return analysisTimes;
        }

        public static void Reset(string method)
        {
            double[] value;
            AnalysisTimes.TryRemove(method, out value);
        }
    }
}
