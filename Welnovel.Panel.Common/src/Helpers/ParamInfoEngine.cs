/*
 * Resolves the ParamInfo a parameter should use. Most parameters get their entry from ParamInfos,
 * or a placeholder named after the parameter. Those listed in RefParamInfos instead take the entry
 * chosen by the integer value of a reference parameter of the same device instance, and are
 * re-resolved whenever that parameter changes. LoadParamInfos fills ParamInfos from an XML file
 * beside the calling assembly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Common.Helpers
{
    public class ParamInfoEngine
    {
        public ParamInfoEngine(IInstrument instrument)
        {
            _instrument = instrument;
        }

        public ParamInfo GetInfo(Param param, Params @params, ParamInfos paramInfos, RefParamInfos refParamInfos, Func<string, int, string, ParamInfo, Param> factory)
        {
            var deviceId = param.Id.DeviceId;
            var deviceNumber = param.Id.DeviceNumber;
            var paramId = param.Id.ParamId;
            var id = new Id(deviceId, paramId);
            var info = paramInfos[id];
            if (info == null)
            {
                info = new ParamInfo(deviceId, paramId, new DeviceInfo(deviceId, DeviceCategory.New))
                {
                    Name = paramId
                };
            }

            var refInfo = refParamInfos[id];
            if (refInfo == null
               || !refInfo.IsValid)
            {
                return info;
            }

            // The reference may be the parameter itself; otherwise the instrument supplies it for
            // the same device number, using the factory.
            var refParam = paramId == refInfo.IdInfo.RefParamId
                ? param
                : _instrument.AddParam(deviceId, deviceNumber, refInfo.IdInfo.RefParamId, factory);

            if (!refParam.IsReal)
            {
                refParam.IsRefParamDummy = true;
            }            

            // The order of preference is the entry for the current reference value, then the table
            // entry, then the placeholder.
            var result = GetRefInfo(refParam, refInfo) ?? paramInfos[id] ?? info;
            // Each call attaches another handler to refParam, and nothing here removes it; every
            // change except Tag recomputes param.Info.
            refParam.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Tag") return;
                param.Info = GetRefInfo(refParam, refInfo) ?? result;
            };
            return result;
        }

        private ParamInfo GetRefInfo(Param refParam, RefParamInfo refInfo)
        {
            // The first non-null of the assigned, measured and wrong values selects the entry.
            var value = refParam.Assigned ?? refParam.Measured ?? refParam.Wrong;
            var refVal = ToInt(value);
            return refInfo[refVal];
        }

        private int ToInt(object value)
        {
            try
            {
                if (value is int) return (int) value;
                var enumerable = value as IEnumerable;
                // A sequence uses its first element: a list [3, 5] selects 3, and an empty one
                // gives 0.
                if (enumerable != null) return Convert.ToInt32(enumerable.Cast<object>().FirstOrDefault());
                return Convert.ToInt32(value);
            }
            catch
            {
                // Values that fail to convert, such as "abc", select entry 0.
                return 0;
            }
        }

        public static void LoadParamInfos(ParamInfos paramInfos, string fileName)
        {
            try
            {
                // The path is resolved against the folder of the assembly that called this method;
                // a missing file is skipped silently.
                var file = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location) ?? "", fileName);
                if (!File.Exists(file))
                {
                    return;
                }
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = XmlReader.Create(stream))
                {
                    paramInfos.Deserialize(reader);
                }
                EventsLogger.Debug("ParamInfoEngine", "Загружен ParamInfo " + Path.GetFileName(fileName));
            }
            catch (Exception ex)
            {
                EventsLogger.Error("ParamInfoEngine", ex, "{861b9bd0-cb78-4608-bc1b-422d80ab6f12}");
            }
        }

        private readonly IInstrument _instrument;
    }
}
