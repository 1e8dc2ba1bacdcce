/*
 * Collects parameters whose ids look like "Base.NameDigits" under the id "Base" of their device,
 * keyed by the trailing number. Each RefParamInfo maps those numbers to their ParamInfo and keeps
 * the IdInfo of the last entry it received. The lookup is built once in the constructor; lookups
 * for ids that were never seen return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Common
{
    public class IdInfo
    {
        public string ParamId { get; set; }
        public string RefParamId { get; set; }
        public int RefValue { get; set; }
        public ParamInfo ParamInfo { get; set; }
    }

    public class RefParamInfo
    {
        private readonly Dictionary<int, ParamInfo> _paramInfos = new Dictionary<int, ParamInfo>();
        private IdInfo _idInfo = new IdInfo();

        public ParamInfo this[int key]
        {
            get
            {
                ParamInfo info;
                // A missing key yields null rather than throwing.
                return !_paramInfos.TryGetValue(key, out info) ? null : info;
            }
            set { _paramInfos[key] = value; }
        }

        public IdInfo IdInfo { get { return _idInfo; } set { _idInfo = value; } }
        public bool IsValid { get; set; }

        public IEnumerable<ParamInfo> ParamInfos { get { return _paramInfos.Select(p => p.Value); } }
    }

    public class RefParamInfos
    {
        private readonly Dictionary<Id, RefParamInfo> _refParamInfos = new Dictionary<Id, RefParamInfo>();

        public RefParamInfos(IEnumerable<ParamInfo> paramInfos)
        {
            try
            {
                // Only ids containing a dot are considered. A null from ToIdInfo, meaning no
                // pattern match, is dropped here.
                var idInfos = paramInfos.Where(pi => pi.Id.ParamId.Contains(".")).ToArray()
                                        .Select(pi => ToIdInfo(pi.Id.ParamId, pi)).Where(ii => ii != null).ToArray();
                foreach (var interestingGroup in idInfos.GroupBy(ii => ii.ParamInfo.Id.DeviceId + ii.ParamId).ToArray())
                {
                    foreach (var idInfo in interestingGroup)
                    {
                        var id = new Id(idInfo.ParamInfo.Id.DeviceId, idInfo.ParamId);
                        // Creates the entry on the first param for a base id. When two params
                        // share the same trailing number, the later one replaces the earlier.
                        var refParamInfo = this[id] ?? (this[id] = new RefParamInfo());
                        refParamInfo[idInfo.RefValue] = idInfo.ParamInfo;
                        refParamInfo.IdInfo = idInfo;
                        refParamInfo.IsValid = true;
                    }
                }
            }
            catch (Exception error)
            {
                // Any exception ends the build; entries added before it remain available.
                EventsLogger.Error(this, error, "{DBFFF143-21DE-4CAB-9CFE-A675BF9A1830}");
            }
        }

        public RefParamInfo this[Id id]
        {
            get
            {
                RefParamInfo refParamInfo;
                return !_refParamInfos.TryGetValue(id, out refParamInfo) ? null : refParamInfo;
            }
            set { _refParamInfos[id] = value; }
        }

        private IdInfo ToIdInfo(string source, ParamInfo paramInfo)
        {
            try
            {
                // Example: "Speed.Mode3" gives group 2 "Mode" and group 3 "3", because the second
                // part must end with a letter or underscore before the digits. ParamId then
                // becomes "Speed" after ".Mode3" is removed, and RefValue becomes 3.
                var regex = new Regex(@"([a-zA-Z0-9_]+).([a-zA-Z0-9_]+[a-zA-Z_]+)([0-9]+)");
                var match = regex.Match(source);
                return !match.Success || match.Groups.Count < 4
                           ? null
                           : new IdInfo
                           {
                               ParamId = source.Replace("." + match.Groups[2].Value + match.Groups[3].Value, ""),
                               RefParamId = match.Groups[2].Value,
                               RefValue = Convert.ToInt32(match.Groups[3].Value),
                               ParamInfo = paramInfo
                           };
            }
            catch (Exception error)
            {
                EventsLogger.Error(this, error, "{8DE023BA-7760-45C6-B2E6-842DBA64987E}");
            }
            // Reached only after an exception, for example an overflow from a very long run of
            // digits; the result is an empty IdInfo, not null.
            return new IdInfo();
        }
    }
}
