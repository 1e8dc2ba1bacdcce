/*
 * Converts instrument method parameters between Param collections and XML, checks them against an
 * instrument, and renders them as text. GetModeXml serializes the parameters a getter supplies.
 * RestoreParams, SetModeXml, CheckMode and CheckMsdMode deserialize XML and resolve each
 * parameter's ParamInfo; in SetModeXml and CheckMode this goes through GetInfoForMode, where a
 * reference parameter's value can pick the info. GetParamsForMode filters by mode category, orders
 * and regroups the parameters. SetModeXml uses it before writing stored values onto
 * instrument.Params, and CheckMode uses it before listing values that differ. The static
 * MsdModeParam is shared: the instrument overload of GetParamsForMode overwrites its Assigned
 * value whenever the instrument reports MSD present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Properties;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;

namespace Welnovel.Panel.Common.Helpers
{
    /// <summary>
    ///     Класс для вычисления корректности записанного метода.
    /// </summary>
    public static class ModeHelper
    {
        #region Fields

        /// <summary>
        /// Joins several values of one parameter in rendered text, so values 1 and 2 become "1; 2".
        /// </summary>
        private const string Separator = "; ";

        /// <summary>
        ///     Параметр, содержащий в себе выбранный пользователем тип MSD-детектора.
        /// </summary>
        public static readonly Param MsdModeParam =
            new Param("MSD", 1, "Mode", new ParamInfos(), null);

        #endregion

        /// <summary>
        /// Calls paramsGetter once for modeType and serializes its result, together with pluginId
        /// and firmware, into an XML string built in memory.
        /// </summary>
        public static string GetModeXml(ModeType modeType, Func<ModeType, IEnumerable<Param>> paramsGetter, string pluginId,
            string firmware)
        {
            // Materialised so the getter's sequence is enumerated a single time before
            // serialization.
            var params0 = paramsGetter(modeType).ToArray();
            var sw = new StringWriter();
            Serializer.Serialize(params0, new XmlTextWriter(sw), pluginId, firmware);
            return sw.ToString();
        }

        /// <summary>
        ///     Восстановление параметров из xml-метода (поиск информации для параметров).
        /// </summary>
        /// <param name="xml">xml-метод</param>
        /// <param name="paramInfosLoader">Метод получения базового описания параметров</param>
        public static Params RestoreParams(string xml, Action<ParamInfos> paramInfosLoader, ParamInfoEngine engine,
            IInstrument instrument)
        {
            // The collection is returned to the caller, who owns it from then on.
            var storedParameters = new Params();
            {
                // Десериализуем файл в параметры метода
                if (string.IsNullOrEmpty(xml)) return storedParameters;


                // Reached only with a non-empty xml; a null or empty xml has already returned the
                // empty collection.
                var xmlReader = new StringReader(xml);
                var paramInfos = new ParamInfos();
                // The caller's loader fills a fresh ParamInfos; the RefParamInfos built from it
                // lets the engine resolve infos that depend on other parameters.
                paramInfosLoader(paramInfos);

                var refParamInfos = new RefParamInfos(paramInfos);
                // XmlResolver is null, so external resources referenced by the XML are not
                // resolved. Each parameter's info comes from engine.GetInfo, which sees the
                // collection being filled and a factory that binds new Params to paramInfos and
                // instrument.
                Serializer.Deserialize(storedParameters, new XmlTextReader(xmlReader) { XmlResolver = null }, paramInfos,
                    param => engine.GetInfo(param, storedParameters, paramInfos, refParamInfos,
                        (s, i, arg3, arg4) => new Param(s, i, arg3, paramInfos, instrument)));

                return storedParameters;
            }
        }

        /// <summary>
        ///     Получает отсортированную (в порядке конфигурации) и очищенную (удаление не отображаемых параметров) коллекцию
        ///     параметров, подходящих под режим
        /// </summary>
        /// <param name="pars">Все параметры</param>
        /// <param name="modeType">Требуемый режим отображения</param>
        public static IEnumerable<Param> GetParamsForMode(IEnumerable<Param> pars, ModeType modeType, bool ignoreHashTag, Predicate<Param> filter = null,
            params string[] moveToEnd)
        {
            // One predicate is added per flag set in modeType, and a parameter is kept when any of
            // them matches, so flags combine as a union: Mode|Config keeps Mode, Postrun and
            // Config parameters.
            var predicates = new List<Predicate<Param>>();
            if (modeType.HasFlag(ModeType.Mode)) predicates.Add(param => param.Info.Category.HasFlag(ParamCategory.Mode) || param.Info.Category.HasFlag(ParamCategory.Postrun));
            if (modeType.HasFlag(ModeType.Config)) predicates.Add(param => param.Info.Category.HasFlag(ParamCategory.Config));
            if (modeType.HasFlag(ModeType.Expert)) predicates.Add(param => param.Info.Category.HasFlag(ParamCategory.Expert));
            if (modeType.HasFlag(ModeType.Ignition)) predicates.Add(param => param.Info.Category.HasFlag(ParamCategory.Ignition));
            if (modeType.HasFlag(ModeType.Cooling)) predicates.Add(param => param.Info.Category.HasFlag(ParamCategory.Cooling));
            // HasFlag is true only when modeType contains every bit of ModeType.All; then every
            // parameter passes the category test.
            if (modeType.HasFlag(ModeType.All)) predicates.Add(param => true);
            // The chain drops parameters with a null name, with "#" in the name unless
            // ignoreHashTag is set, with a null Assigned value, or rejected by the optional
            // filter. OrderBy is stable, so equal OrderNumbers keep their input order.
            var pa = pars.ToArray();
            // Отфильтровывание значений без информации, параметров "#" и неподходящих под режим
            var orderedParameters = pa.Where(p => p.Info.Name != null && (!p.Info.Name.Contains("#") || ignoreHashTag))
                .Where(p => predicates.Any(predicate => predicate(p)))
                .Where(p => p.Assigned != null && (filter == null || filter(p)))
                // Сортируем в порядке конфигурации
                .OrderBy(param => param.Info.OrderNumber)
                .ToList();
           
            // Device ids are handled in the order given: for moveToEnd "A","B" the result is the
            // other devices, then A's parameters, then B's, each block still sorted by
            // OrderNumber. The ToArray snapshot is needed because the list is modified while
            // moving.
            foreach (var prms in moveToEnd.Select(devName => orderedParameters.Where(p => p.Id.DeviceId == devName).ToArray()))
            {
                // Removing before AddRange keeps each parameter in the list once, even if a device
                // id is repeated in moveToEnd.
                prms.ProcessAll(p => orderedParameters.Remove(p));
                orderedParameters.AddRange(prms);
            }

            // A stable partition puts config-like parameters first and the others after, each part
            // keeping the order above. For example, [ModeA, CfgB, ModeC] becomes [CfgB, ModeA,
            // ModeC], so moved-to-end parameters end up last within their own part.
            var mo = new List<Param>();
            mo.AddRange(orderedParameters.Where(p => IsConfig(p.Info.Category)));
            mo.AddRange(orderedParameters.Where(p => !IsConfig(p.Info.Category)));
            return mo;
        }
        /// <summary>
        /// Filters instrument.Params as above. When the instrument implements IMsdSupport with MSD
        /// present, the shared MsdModeParam is appended after all filtering, so it is the last
        /// element.
        /// </summary>
        public static IEnumerable<Param> GetParamsForMode(IInstrument instrument, ModeType modeType, bool ignoreHashTag, Predicate<Param> filter = null,
            params string[] moveToEnd)
        {
            var list = GetParamsForMode(instrument.Params, modeType, ignoreHashTag, filter, moveToEnd).ToList();
            var msdSupport = instrument as IMsdSupport;
            if (msdSupport == null || !msdSupport.IsMsdPresent) return list;
            // This mutates the static parameter, so lists returned by earlier calls see the new
            // mode as well.
            MsdModeParam.Assigned = msdSupport.MsdProcessor.Mode;
            list.Add(MsdModeParam);

            return list;
        }

        /// <summary>
        /// Decides the partition in GetParamsForMode and the second section of GetModeText; a
        /// parameter flagged both Mode and Config counts as config here.
        /// </summary>
        private static bool IsConfig(ParamCategory paramCategory)
        {
            return paramCategory.HasFlag(ParamCategory.Config) || paramCategory.HasFlag(ParamCategory.Cooling) ||
                   paramCategory.HasFlag(ParamCategory.Ignition) || paramCategory.HasFlag(ParamCategory.Expert);
        }

        /// <summary>
        ///     Отправка метода на прибор.
        /// </summary>
        /// <param name="instrument"> Прибор. </param>
        /// <param name="modeType"> Тип отправляемого метода. </param>
        /// <param name="xml"> Метод в xml-формате. </param>
        public static void SetModeXml(IInstrument instrument, ModeType modeType, string xml, Action<ParamInfos> paramInfosLoader, params string[] moveToEnd)
        {
            // The closing debug marker is written after a swallowed exception too, because the
            // catch does not rethrow. A null xml returns from inside the try and skips that
            // marker.
            EventsLogger.Debug(instrument, "SetModeXml+");
            try
            {
                // Десериализуем файл в параметры метода
                if (xml == null) return;


                PanelLog.InfoMessage(Resources.ModeHelper_SetModeXml_MethodTransefering);

                // The XML is read twice. helpParams gets plain infos first, so the second pass can
                // look up reference parameters' values through GetInfoForMode. Both collections
                // are disposed when the block ends.
                using (var allStoredParams = new Params())
                using (var helpParams = new Params())
                {
                    var paramInfos = new ParamInfos();
                    // Infos come from the caller's loader rather than from the instrument, unlike
                    // CheckMode.
                    paramInfosLoader(paramInfos);
                    var refParamInfos = new RefParamInfos(paramInfos);
                    using (var xmlReader = new StringReader(xml))
                    {
                        Serializer.Deserialize(helpParams, new XmlTextReader(xmlReader) { XmlResolver = null }, paramInfos);
                    }
                    using (var xmlReader = new StringReader(xml))
                    {
                        // Second pass: each parameter's info may be replaced by the variant its
                        // reference parameter in helpParams selects.
                        Serializer.Deserialize(allStoredParams, new XmlTextReader(xmlReader) { XmlResolver = null }, paramInfos,
                            param =>
                                GetInfoForMode(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId, paramInfos,
                                    refParamInfos, helpParams));
                    }

                    // Names containing "#" are let through here (ignoreHashTag true); the "#"
                    // check is made on the instrument's own parameter below.
                    var storedParams = GetParamsForMode(allStoredParams, modeType, true, null, moveToEnd).ToArray();
                    foreach (var storedParam in storedParams.Where(p => p != null))
                    {
                        // Looked up by Id; stored parameters without a counterpart on the
                        // instrument are skipped.
                        var instrumentParam = instrument.Params[storedParam.Id];
                        // Caught per parameter, so one failed conversion is logged and the
                        // remaining parameters are still assigned.
                        try
                        {
                            if (instrumentParam != null && !instrumentParam.Info.Name.Contains("#"))
                                AssignValue(storedParam, instrumentParam);
                        }
                        catch (Exception ex)
                        {
                            EventsLogger.Error(instrument, ex, $"{storedParam}  {{745651D4-9C40-4392-82EE-6CF7083C390D}}");
                        }
                    }

                    // The MSD mode is read from the full stored collection, not the mode-filtered
                    // one. A missing entry leaves the processor's mode unchanged, and a non-string
                    // Assigned value sets it to null.
                    var msdSupport = instrument as IMsdSupport;
                    if (msdSupport != null && msdSupport.IsMsdPresent)
                    {
                        var msdParam = allStoredParams[MsdModeParam.Id];
                        if (msdParam != null) msdSupport.MsdProcessor.Mode = msdParam.Assigned as string;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading or assigning is logged and swallowed; the caller gets
                // no result telling it whether values were applied.
                EventsLogger.Error(instrument, ex, "{DBAEA976-715C-44A4-AADD-C2D6B4720165}");
            }

            EventsLogger.Debug(instrument, "SetModeXml-");
        }

        /// <summary>
        /// Returns the stored parameters followed by each real parameter whose Id is absent from
        /// storedParams. For example, stored {A,B} and real {B,C} give [A,B,C], with B taken from
        /// the stored set.
        /// </summary>
        private static Param[] MergeParams(Params storedParams, Params realParams)
        {
            var realParameters = realParams.ToArray();
            var list = new List<Param>(storedParams);
            foreach (var param in realParameters)
            {
                if (storedParams[param.Id] == null)
                    list.Add(param);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Compares the XML method's values for modeType with the instrument's current values. It
        /// returns one line per differing parameter, joined by CRLF, or null when xml is null,
        /// nothing differs, or an exception occurs.
        /// </summary>
        public static string CheckMode(IInstrument instrument, ModeType modeType, string xml, int startChannel, Func<Param, Param, bool?> customCompare)
        {
            EventsLogger.Debug(instrument, "CheckMode+");
            EventsLogger.Info(instrument, "Проверка корректности метода.");
            try
            {
                // Десериализуем файл в параметры метода
                if (xml == null) return null;

                // Stays null unless at least one difference is found.
                string allDifferences = null;

                PanelLog.InfoMessage(Resources.ModeHelper_SetModeXml_MethodTransefering);

                using (var allStoredParams = new Params())
                using (var helpParams = new Params())
                {
                    // Uses the instrument's own ParamInfos, so parameters are resolved against
                    // what the instrument knows.
                    var paramInfos = instrument.ParamInfos;
                    var refParamInfos = new RefParamInfos(paramInfos);
                    using (var xmlReader = new StringReader(xml))
                    {
                        Serializer.Deserialize(helpParams, new XmlTextReader(xmlReader) { XmlResolver = null }, paramInfos, null);
                    }

                    using (var xmlReader = new StringReader(xml))
                    {
                        Serializer.Deserialize(allStoredParams, new XmlTextReader(xmlReader) { XmlResolver = null }, paramInfos,
                            param =>
                                    GetInfoForMode(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId, paramInfos, refParamInfos,
                                helpParams));
                    }
                    // Получаем только текущие параметры в указанном режиме (MethodParams),
                    // отправляемая конфигурация не трогается, т.к. оборудование имеет свою
                    var storedParams = GetParamsForMode(allStoredParams, modeType, true, null).ToArray();

                    // Every stored parameter, not only the filtered ones, is grouped by DeviceId
                    // concatenated with DeviceNumber (device "X" number 2 gives key "X2"). Each
                    // group gets one shared ChannelStorage through Tag, and the value of its
                    // "Channel" parameter is recorded there. This must run before the loop below
                    // reads Tag.
                    var devices0 = new Dictionary<string, ChannelStorage>();
                    allStoredParams.ProcessAll(p =>
                    {
                        ChannelStorage storage;
                        if (!devices0.TryGetValue(p.Id.DeviceId + p.Id.DeviceNumber, out storage))
                            devices0[p.Id.DeviceId + p.Id.DeviceNumber] = storage = new ChannelStorage();
                        p.Tag = storage;
                        if (p.Id.ParamId == "Channel")
                            storage.Channel = ParamValueHelper.GetValue<int>(p, param => param.Assigned);
                    });

                    var differences = new Dictionary<Param, Param>();

                    foreach (var storedParam in storedParams)
                    {
                        if (storedParam == null) continue;

                        // Channel filtering applies only to devices whose Channel is above 0; such
                        // parameters are compared only when it equals startChannel. Devices
                        // without a Channel parameter (-1) or with 0 are always compared. With
                        // startChannel 1, a device on channel 2 is skipped.
                        if ((storedParam.Tag as ChannelStorage)?.Channel > 0)
                        {
                            if ((storedParam.Tag as ChannelStorage)?.Channel != startChannel) continue;
                        }

                        var instrumentParam = instrument.Params[storedParam.Id];
                        if (instrumentParam == null || instrumentParam.Info.Name.Contains("#")) continue;

                        // customCompare decides first: true counts as equal and false as a
                        // difference. Null falls back to IsValueEqualsEx on Assigned, where equal
                        // values are skipped and others are recorded.
                        var customCompared = customCompare(instrumentParam, storedParam);
                        if (customCompared != null || ParamComareHelper.IsValueEqualsEx(instrumentParam, storedParam, p => p.Assigned))
                        {
                            if (customCompared == null || customCompared.GetValueOrDefault())
                            continue;
                        }

                        // Keyed by the instrument parameter, so each instrument parameter yields
                        // at most one line.
                        differences[instrumentParam] = storedParam;
                    }

                    if (differences.Count > 0)
                    {
                        // Each line reads "device name-device number-parameter name instrument
                        // value != stored value".
                        allDifferences = string.Join("\r\n", differences.Select(p => $"{p.Key.Info.Device.Name}-{p.Key.Id.DeviceNumber}-{p.Key.Info.Name} {ParamValueHelper.GetLogValue(p.Key, param => param.Assigned)} != {ParamValueHelper.GetLogValue(p.Value, param => param.Assigned)}"));
                        EventsLogger.Error(nameof(ModeHelper),
                            new Exception("!!! Проверка корректности метода выявила несоответствие по параметрам:\r\n" +
                                          allDifferences), "");
                    }
                    else
                    {
                        EventsLogger.Info(instrument, "Проверка корректности метода прошла успешно.");
                    }

                    return allDifferences;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and end in the final return null, which matches the result
                // for no differences. The finally block writes the closing marker on every path,
                // including a null xml.
                EventsLogger.Error(instrument, ex, "{b0450621-6c83-4405-9161-7ff84da3af5a}");
            }
            finally
            {
                EventsLogger.Debug(instrument, "CheckMode-");
            }

            return null;
        }

        /// <summary>
        /// Starts from the registered info or, if none exists, a placeholder info named after
        /// paramId on a new device. When a valid RefParamInfo exists and helpParams holds the
        /// referenced parameter for the same device and number, that parameter's value picks a
        /// variant. Otherwise it falls back to the registered info, then to the placeholder.
        /// </summary>
        private static ParamInfo GetInfoForMode(string deviceId, int deviceNumber, string paramId, ParamInfos paramInfos, RefParamInfos refParamInfos, Params helpParams)
        {
            var paramId1 = new Id(deviceId, paramId);
            var paramInfo = paramInfos[paramId1] ?? new ParamInfo(deviceId, paramId, new DeviceInfo(deviceId, DeviceCategory.New, null))
            {
                Name = paramId
            };
            var refInfo = refParamInfos[paramId1];
            if (refInfo == null || !refInfo.IsValid) return paramInfo;

            var refParam = helpParams[deviceId, deviceNumber, refInfo.IdInfo.RefParamId];
            if (refParam == null) return paramInfo;

            return GetRefInfo(refParam, refInfo) ?? paramInfos[paramId1] ?? paramInfo;
        }

        private static ParamInfo GetRefInfo(Param refParam, RefParamInfo refInfo)
        {
            // The selecting value is the first non-null of Assigned, Measured and Wrong, turned
            // into an integer index.
            var val = refParam.Assigned ?? refParam.Measured ?? refParam.Wrong;
            return refInfo[ToInt(val)];
        }

        /// <summary>
        /// An int is returned as is. For a collection the first element is converted, so a list {3,
        /// 7} gives 3. A null value converts to 0, and any conversion error also yields 0.
        /// </summary>
        private static int ToInt(object value)
        {
            try
            {
                if (value is int) return (int)value;
                var collection = value as System.Collections.IEnumerable;
                if (collection != null) return Convert.ToInt32(collection.Cast<object>().FirstOrDefault());
                return Convert.ToInt32(value);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Converts source.Assigned to the shape of target's current value. An enum target receives
        /// a plain int, and a non-string collection becomes a List of the target's element type
        /// with each item converted. A scalar is converted to GetParamType(target); for example, a
        /// source "2" and a double target give 2.0, parsed with the current culture.
        /// </summary>
        private static void AssignValue(Param source, Param target)
        {
            if (target.Assigned is Enum)
            {
                target.Assigned = Convert.ChangeType(source.Assigned, typeof(int));
            }
            else
            {
                var newValue = source.Assigned as System.Collections.IEnumerable;
                if (newValue != null && !(newValue is string))
                {
                    var elemType = GetParamType(target);
                    var listNew = (System.Collections.IList)Activator.CreateInstance(
                        typeof(List<>).MakeGenericType(elemType));
                    foreach (var i in newValue.OfType<object>())
                        listNew.Add(Convert.ChangeType(i, elemType));
                    target.Assigned = listNew;
                }
                else
                    target.Assigned = Convert.ChangeType(source.Assigned, GetParamType(target));
            }
        }

        /// <summary>
        /// For a non-string collection this returns its first generic argument, so
        /// List&lt;double&gt; gives double. Otherwise it returns the runtime type of Assigned, then
        /// Info.Type, then object.
        /// </summary>
        private static Type GetParamType(Param param)
        {
            if (param.Assigned is System.Collections.IEnumerable && !(param.Assigned is string))
            {
                return param.Assigned.GetType().GetGenericArguments()[0];
            }
            if (param.Assigned != null) return param.Assigned.GetType();
            if (param.Info != null) return param.Info.Type;
            return typeof(object);
        }

        /// <summary>
        ///     Получение метода в виде текста.
        /// </summary>
        /// <param name="params"> Параметры. </param>
        public static string GetModeText(IList<Param> @params, IPeripheryPluginProcessor<Param> peripheryPluginProcessor, IMsdProcessor msdProcessor)
        {
            // Parameters with a null name or "#" in the name are left out of every section of the
            // text.
            var paramArr = @params.Where(p => p.Info.Name != null && !p.Info.Name.Contains("#")).ToArray();
            var sb = new StringBuilder();
            BuildParamsText(sb, paramArr.Where(p => p.Info.Category.HasFlag(ParamCategory.Mode) || p.Info.Category.HasFlag(ParamCategory.Postrun)));
            // Only the first ITotallyPassivePeripheryPlugin contributes its mode part; a null
            // processor skips periphery text.
            var periphery = peripheryPluginProcessor == null ? null : peripheryPluginProcessor.Plugins.OfType<ITotallyPassivePeripheryPlugin>().FirstOrDefault();
            if (periphery != null)
                sb.Append(periphery.GetModePart());
            // MSD text is added only while the processor is connected and returns text; each of
            // its lines is indented by a tab under the MSD heading.
            if (msdProcessor != null && msdProcessor.IsConnected)
            {
                var mode0 = msdProcessor.GetModeText();
                if (mode0 != null)
                {
                    sb.AppendLine(Resources.ModeHelper_MSD);
                    foreach (var line in mode0.Split('\r', '\n'))
                    {
                        sb.AppendLine("\t" + line);
                    }
                }
            }
            // The "\0" character separates the mode part from the configuration part, which lists
            // config-like parameters except those flagged Expert.
            sb.Append("\0");
            BuildParamsText(sb,
                paramArr.Where(p => IsConfig(p.Info.Category) && !p.Info.Category.HasFlag(ParamCategory.Expert)));

            return sb.ToString();
        }

        private static void BuildParamsText(StringBuilder sb, IEnumerable<Param> parameters)
        {
            // Groups follow Tag and keep first-appearance order, so parameters sharing a Tag get
            // one heading. The heading takes its name from the Tag when it is an IDeviceInfo,
            // otherwise from the info's device, and uses DeviceNumberEx when it is set.
            var groups = parameters.GroupBy(p => p.Tag).ToArray();
            foreach (var group in groups)
            {
                var device = group.First();
                var deviceInfo = device.Tag as IDeviceInfo;
                sb.AppendLine((deviceInfo == null ? device.Info.Device.Name : deviceInfo.Name) + " - " +
                              (device.DeviceNumberEx ?? device.Id.DeviceNumber));
                foreach (var param in group)
                {
                    try
                    {
                        string value;
                        var enumInfo = param.Info as EnumInfo;
                        // A presenter registered under "DeviceId_ParamId" takes precedence, then
                        // enum names, then generic value text.
                        var paramWrapper = ParamTextPresenterPluginManager.Instance[param.Id.DeviceId + "_" + param.Id.ParamId];
                        if (paramWrapper != null)
                        {
                            value = paramWrapper.GetText(param);
                        }
                        else if (enumInfo != null)
                        {
                            var val = Convert.ToInt32(param.Assigned);
                            // The value is an index into Names; with three names, a value of 3 or
                            // -1 gives "EnumInfo out of range".
                            value = enumInfo.Names.Count > val && val >= 0 ? enumInfo.Names[val] : "EnumInfo out of range";
                        }
                        else
                        {
                            var values = ParamValueHelper.GetValues<object>(param, p => p.Assigned).ToArray();
                            // A parameter with no values is omitted entirely.
                            if (values.Length == 0) continue;

                            // The numeric path runs only when the info type is double and every
                            // value is a double instance.
                            if (param.Info.Type == typeof(double) && values.All(v => v != null && v.GetType().IsAssignableFrom(typeof(double))))
                            {
                                var dValues = values.Cast<double>().ToList();
                                // A Postrun parameter whose first value is zero is omitted.
                                // Trailing zeros are trimmed but one value is always kept, so
                                // [5,3,0,0] gives [5,3] and [0,0] gives [0].
                                if (param.Info.Category.HasFlag(ParamCategory.Postrun) && Math.Abs(dValues[0]) < double.Epsilon) continue;
                                while (dValues.Count > 1 && Math.Abs(dValues.LastOrDefault()) < double.Epsilon) dValues.RemoveAt(dValues.Count - 1);
                                if (param.Id.ParamId == nameof(IInstrument.Switch))
                                {
                                    value = BuildSwitch(dValues, param.Info.Format);
                                }
                                else if (param.Info is ProgInfo && param.Id.ParamId != nameof(IInstrument.Program))
                                {
                                    value = BuildProg(dValues, param.Info.Format);
                                }
                                else
                                    value = string.Join(Separator, dValues.Select(d => d.ToString(Thread.CurrentThread.CurrentCulture)));
                            }
                            else
                                value = string.Join(Separator, values.Select(ConvertToString));
                            // Empty text and text containing an XML declaration are omitted on
                            // this generic path only.
                            if (string.IsNullOrEmpty(value) || value.IndexOf("<?xml", StringComparison.InvariantCultureIgnoreCase) > -1) continue;
                        }

                        // Exact equality is used, so only a pure Ignition or Cooling category gets
                        // the wrapped name; combined flags show the plain name.
                        var name = param.Info.Category == ParamCategory.Ignition ? string.Format(Resources.ModeHelper_Ignition, param.Info.Name)
                            : param.Info.Category == ParamCategory.Cooling ? string.Format(Resources.ModeHelper_Cooling, param.Info.Name)
                            : param.Info.Name;

                        sb.AppendLine(string.Format("\t{0}: {1}", name, value));
                    }
                    catch (Exception ex)
                    {
                        // Logged per parameter, so one bad value does not stop the rest of the
                        // text.
                        EventsLogger.Error(nameof(ModeHelper), ex, "{411932E4-65FC-42AD-9A5B-0FC842BCDB9D}");
                    }
                }
            }
        }

        /// <summary>
        /// Reads values as (state, value) pairs, where a positive state shows On and any other
        /// shows Off. An odd count pairs the last state with 0, so [1,10,0,20] gives "(On; 10)(Off;
        /// 20)" in resource text.
        /// </summary>
        private static string BuildSwitch(IList<double> values, string format)
        {
            var list = new List<KeyValuePair<double, double>>();
            for (var i = 0; i < values.Count; i += 2)
                list.Add(new KeyValuePair<double, double>(values[i], i + 1 >= values.Count ? 0 : values[(i + 1)]));
            return string.Join("", list.Select(s => $"({(s.Key > 0 ? Resources.On : Resources.Off)}{Separator}{s.Value.ToString(Thread.CurrentThread.CurrentCulture)})"));
        }

        /// <summary>
        /// Returns null when empty and the formatted value for a single value. Otherwise the first
        /// two values form a pair and the rest form triples, with missing tail entries shown as
        /// formatted zero. So [100,2,10,200,5] gives "(100; 2)(10; 200; 5)" and [100,2,10] gives
        /// "(100; 2)(10; 0; 0)".
        /// </summary>
        private static string BuildProg(IList<double> values, string format)
        {
            var res = string.Empty;
            if (values.Count < 1) return null;
            if (values.Count < 2) return values[0].ToString(format);

            res += string.Format("({0})", string.Join(Separator, values.Take(2).Select(d => d.ToString(Thread.CurrentThread.CurrentCulture)).ToArray()));
            var arr = values.Skip(2).ToArray();
            for (var j = 0; j < arr.Length; j += 3)
            {
                res += $"({arr[j].ToString(Thread.CurrentThread.CurrentCulture)}{Separator}{(j + 1 >= arr.Length ? 0.0.ToString(format) : arr[j + 1].ToString(Thread.CurrentThread.CurrentCulture))}{Separator}{(j + 2 >= arr.Length ? 0.0.ToString(format) : arr[j + 2].ToString(Thread.CurrentThread.CurrentCulture))})";
            }
            return res;
        }

        private static string ConvertToString(this object value)
        {
            // Booleans show as the On/Off resource text; anything else uses Convert.ToString.
            if (value is bool) return ((bool)value ? Resources.On : Resources.Off);
            return Convert.ToString(value);
        }

        #region

        /// <summary>
        /// A null or empty method returns a fixed message, not null. With a connected processor,
        /// the MSD mode name and the AnalysisTime value are read from the XML and passed to the
        /// processor's own check. The result is null when there is no connected processor, no MSD
        /// entry, or an empty mode name.
        /// </summary>
        public static string CheckMsdMode(this IMsdSupport instrument, string method, ParamInfos paramInfos)
        {
            if (string.IsNullOrEmpty(method)) return "Не выбран инструментальный метод.";
            if (instrument.MsdProcessor != null && instrument.MsdProcessor.IsConnected)
            {
                using (var st = new Params())
                {
                    var xmlReader = new StringReader(method);
                    Serializer.Deserialize(st, new XmlTextReader(xmlReader) { XmlResolver = null }, paramInfos);
                    var mode = st[MsdModeParam.Id];
                    if (mode == null) return null;

                    var msdModeName = mode.Assigned as string;
                    if (string.IsNullOrEmpty(msdModeName)) return null;

                    var analysisTime = ParamValueHelper.GetValue<double>(st["H", 1, "AnalysisTime"], p => p.Assigned);
                    return instrument.MsdProcessor.CheckMode(msdModeName, analysisTime);
                }
            }
            return null;
        }

        #endregion

        #region Nested type: ChannelStorage

        /// <summary>
        /// Holds -1 until a "Channel" parameter of the device is read, which CheckMode then treats
        /// as no channel.
        /// </summary>
        private class ChannelStorage
        {
            public int Channel { get; set; } = -1;
        }

        #endregion
    }
}
