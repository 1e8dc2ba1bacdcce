/*
 * Finishes parameter loading and moves method settings between the instrument and XML.
 * RaiseAllParamsLoaded adds the "Malina" parameters for the TCP connection and for a connected MSD
 * processor, then raises AllParametersLoaded. GetModeXml and SetModeXml both pick parameters
 * through GetParamsForMode, which filters by the mode's category flags and puts ports, config-like
 * categories and the MSD mode in a fixed order. On import, the stored parameters are parsed,
 * missing removable devices are added, and values are written between MethodBeginParam and
 * MethodFinishParam while _commandSync is held.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Welnovel.Panel.Common.Helpers;
using System.Linq;
using System.Xml;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.CommonPM3;
using Param = Welnovel.Panel.Common.Param;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.SimplePM3;
using Welnovel.Panel.SimplePM3.Properties;
using Welnovel.Panel.Updater;
using Welnovel.RouteHelper;
using Welnovel.UsrManagement;
using Welnovel.Converter.Logger;
using System.Diagnostics;

namespace Welnovel.Panel.SimplePM3
{
    public partial class Instrument
    {

        #region Params

        /// <summary>
        /// Runs under a lock on this instance. It returns early once the flag is set or while
        /// disconnected. The flag is set only after AllParametersLoaded has been invoked, so a
        /// failure before that point leaves it unset and a later call repeats the work.
        /// </summary>
        protected virtual void RaiseAllParamsLoaded()
        {
            lock (this)
            {
                try
                {
                    // IsAllParamsLoaded becomes true before the Malina steps run, so it stays true
                    // even if those steps fail and are only logged.
                    if (_allParamsLoadedRaised) return;
                    if (!IsConnected) return;
                    IsAllParamsLoaded = true;

                    if (_connection is ClientTcp ct)
                    {
                        try
                        {
                            // The helper is built from the TCP connection's address before
                            // IsMalinaExists is announced. The "Malina" parameter on device "C"
                            // holds 1 or 0 from MalinaExists, and the adjustable address
                            // parameters are added only when it is 1.
                            _malinaHelper = new MalinaHelper(ct.Ip);
                            RaisePropertyChanged(nameof(IsMalinaExists));
                            var malinaExists = AddParam("C", 1, "Malina", (s, i, arg3, arg4) => new Param(s, i, arg3, arg4, this));
                            var neetParameters = _malinaHelper.MalinaExists;
                            malinaExists.Assigned = neetParameters ? 1 : 0;
                            if (neetParameters)
                            {
                                var malinaIp = AddParam("C", 1, "MalinaIp", (s, i, arg3, arg4) => new AdjustableParam(s, i, arg3, arg4, this));
                                // These parameters keep no value of their own: Assigned is read
                                // from and written to the helper's properties. The setter casts
                                // with 'as string', so a non-string value reaches the helper as
                                // null. NotifyParamPropertyChanged then announces Assigned so
                                // listeners read the getter's value.
                                malinaIp.AssignedGetter = () => _malinaHelper.IpAddress;
                                malinaIp.AssignedSetter = o => _malinaHelper.IpAddress = o as string;
                                malinaIp.NotifyParamPropertyChanged(nameof(Param.Assigned));

                                var gatewayip = AddParam("C", 1, "MalinaGateway", (s, i, arg3, arg4) => new AdjustableParam(s, i, arg3, arg4, this));
                                gatewayip.AssignedGetter = () => _malinaHelper.Gateway;
                                gatewayip.AssignedSetter = o => _malinaHelper.Gateway = o as string;
                                gatewayip.NotifyParamPropertyChanged(nameof(Param.Assigned));

                                var gcip = AddParam("C", 1, "GcAddress", (s, i, arg3, arg4) => new AdjustableParam(s, i, arg3, arg4, this));
                                gcip.AssignedGetter = () => _malinaHelper.GcAddress;
                                gcip.AssignedSetter = o => _malinaHelper.GcAddress = o as string;
                                gcip.NotifyParamPropertyChanged(nameof(Param.Assigned));
                            }
                        }
                        catch (Exception e)
                        {
                            EventsLogger.Error(this, e, "{42B0717E-80EA-4EB3-96CC-3BF03B07D276}");
                        }
                    }
                    // Mirrors the TCP branch for the MSD processor under ExternalDeviceId, with
                    // only the IP and gateway parameters and no change notifications.
                    // IPAddress.Parse throws on a malformed ConnectionAddress, and the catch below
                    // logs it.
                    if (_msdProcessor != null && _msdProcessor.IsConnected)
                    {
                        try
                        {
                            _malinaHelperMSD = new MalinaHelper(System.Net.IPAddress.Parse(_msdProcessor.ConnectionAddress));
                            RaisePropertyChanged(nameof(IsMalinaExists));
                            var malinaExists = AddParam(ExternalDeviceId, 1, "Malina", (s, i, arg3, arg4) => new Param(s, i, arg3, arg4, this));
                            var neetParameters = _malinaHelperMSD.MalinaExists;
                            malinaExists.Assigned = neetParameters ? 1 : 0;
                            if (neetParameters)
                            {
                                var malinaIp = AddParam(ExternalDeviceId, 1, "MalinaIp", (s, i, arg3, arg4) => new AdjustableParam(s, i, arg3, arg4, this));
                                malinaIp.AssignedGetter = () => _malinaHelperMSD.IpAddress;
                                malinaIp.AssignedSetter = o => _malinaHelperMSD.IpAddress = o as string;

                                var gatewayip = AddParam(ExternalDeviceId, 1, "MalinaGateway", (s, i, arg3, arg4) => new AdjustableParam(s, i, arg3, arg4, this));
                                gatewayip.AssignedGetter = () => _malinaHelperMSD.Gateway;
                                gatewayip.AssignedSetter = o => _malinaHelperMSD.Gateway = o as string;
                            }
                        }
                        catch (Exception e)
                        {
                            EventsLogger.Error(this, e, "{42B0717E-80EA-4EB3-96CC-3BF03B07D276}");
                        }
                    }

                    // The event is raised before the flag is set, so handlers see
                    // IsAllParamsLoaded as true but _allParamsLoadedRaised as false.
                    AllParametersLoaded?.Invoke(this);
                    _allParamsLoadedRaised = true;
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{70ac79ec-8fc2-4266-bb32-c3649393cbd3}");
                }
            }
        }

        #endregion

        #region IInstrument implementation

        /// <summary>
        /// Export uses ignoreHashTag false, so parameters whose names contain '#' are left out. The
        /// firmware value goes in only if Measured is a string; otherwise null is passed.
        /// </summary>
        public string GetModeXml(ModeType modeType)
        {
            Param[] parameters = GetParamsForMode(Params, modeType, false).ToArray();

            var explorerWriter = new StringWriter();
            Serializer.Serialize(parameters, new XmlTextWriter(explorerWriter), "PM3", CentralFirmwareParam.Measured as string, false);

            return explorerWriter.ToString();
        }

        public void SetModeXml(ModeType modeType, string xml)
        {
            SetModeXml(modeType, xml, false);
        }

        /// <summary>
        /// Each mode flag adds one category test, and a parameter passes if any of them matches.
        /// Method together with Config therefore keeps Config, Result and Advanced parameters. With
        /// no flags the list of tests is empty, so only the method hash parameter and, when MSD is
        /// present, MsdModeParam come back.
        /// </summary>
        private IEnumerable<Param> GetParamsForMode(IEnumerable<Param> pars, ModeType modeType, bool ignoreHashTag)
        {
            var predicates = new List<Predicate<Param>>();

            // если не все категории
            if (modeType.HasFlag(ModeType.Method))
                predicates.Add(param => param.Info.Category.HasFlag(ParamCategory.Config) || param.Info.Category.HasFlag(ParamCategory.Result));
            if (modeType.HasFlag(ModeType.Config))
                predicates.Add(param => param.Info.Category.HasFlag(ParamCategory.Advanced));
            if (modeType.HasFlag(ModeType.Diagnostics))
                predicates.Add(param => param.Info.Category.HasFlag(ParamCategory.Diagnostics));
            if (modeType.HasFlag(ModeType.Events))
                predicates.Add(param => param.Info.Category.HasFlag(ParamCategory.EventsSettings));
            if (modeType.HasFlag(ModeType.EventsDefinition))
                predicates.Add(param => param.Info.Category.HasFlag(ParamCategory.EventsDefinitions));
            if (modeType.HasFlag(ModeType.Common))
                predicates.Add(param => !param.Info.Category.HasFlag(ParamCategory.System));

            // Matches only the method hash parameter of device "N".
            Predicate<Param> hashPredicate = param => param.Id.DeviceId == "N" && param.Id.ParamId == MethodHashParamId;

            // '&&' binds tighter than '||', so a parameter matching hashPredicate is kept even if
            // it has no name, is unassigned or falls outside every category. Every other parameter
            // needs a name, an Assigned value, a matching category, a device id other than "C" and
            // no LcCommandParamName suffix. The result is sorted by OrderNumber.
            List<Param> parameters = pars.ToArray().Where(p => p.Info.Name != null && (!p.Info.Name.Contains("#") || ignoreHashTag) && predicates.Any(predicate => predicate.Invoke(p)) && p.Assigned != null && p.Id.DeviceId != "C" && !p.Id.ParamId.EndsWith(LcCommandParamName) || hashPredicate(p)).OrderBy(param => param.Info.OrderNumber).ToList();

            if (parameters.Any(p => p.Id.DeviceId == "J"))
            {
                // если в выборке есть колонки
                // и в выборке же есть и порты, 
                // то ставим их первее колонок, 
                // чтобы в случае записи в прибор 
                // трансфер айди порта отработался раньше, чем колонки
                // и криро инициализировался детектор
                if (parameters.Any(p => p.Id.DeviceId == "P"))
                {
                    parameters = SwapPortAndColumn(parameters);
                }
            }
            // Stable split: parameters whose category IsConfig accepts come first, and the rest
            // follow, each group keeping its earlier order. ParamCategory.Config itself is not in
            // IsConfig, so an Advanced parameter with OrderNumber 50 lands before a Config
            // parameter with OrderNumber 10.
            var list = new List<Param>();
            list.AddRange(parameters.Where(p => IsConfig(p.Info.Category)));
            list.AddRange(parameters.Where(p => !IsConfig(p.Info.Category)));

            // The MSD mode is not taken from the filtered set. It is refreshed from the processor
            // and always appended last, so it survives any mode flags.
            if (IsMsdPresent)
            {
                MsdModeParam.Assigned = _msdProcessor.Mode;
                list.Add(MsdModeParam);
            }

            return list;
        }

        /// <summary>
        /// Removes every "Division" parameter from the given list in place and returns them, so the
        /// caller can write them after all other parameters.
        /// </summary>
        private List<Param> GetDivisions(List<Param> parameters)
        {
            var list = parameters.Where(p => p.Id.ParamId == "Division").ToList();

            foreach (Param param in list) parameters.Remove(param);

            return list;
        }

        /// <summary>
        /// Changes and returns the same list. Enumerable.Reverse buffers the matches before the
        /// first removal, so editing the list inside the loop is allowed. Example: [P1, J1, J2, P2]
        /// becomes [P1, J1, P2, J2] and then [P1, P2, J1, J2].
        /// </summary>
        private List<Param> SwapPortAndColumn(List<Param> parameters)
        {
            // Going in reverse and inserting each column right after the last port keeps the
            // columns in their original order, after the ports.
            foreach (Param param in parameters.Where(p => p.Id.DeviceId == "J").Reverse())
            {
                parameters.Remove(param);
                parameters.Insert(parameters.FindLastIndex(p => p.Id.DeviceId == "P") + 1, param);
            }
            return parameters;
        }

        /// <summary>
        /// Advanced, EventsDefinitions, EventsSettings or Diagnostics in any combination counts.
        /// Config and Result do not.
        /// </summary>
        private static bool IsConfig(ParamCategory paramCategory)
        {
            return paramCategory.HasFlag(ParamCategory.Advanced) || paramCategory.HasFlag(ParamCategory.EventsDefinitions) || paramCategory.HasFlag(ParamCategory.EventsSettings)
                   || paramCategory.HasFlag(ParamCategory.Diagnostics);
        }

        /// <summary>
        /// A null xml is ignored. The whole transfer holds _commandSync, so other command traffic
        /// waits for it. Any exception is logged and swallowed, so the caller gets no signal that
        /// the import failed.
        /// </summary>
        public void SetModeXml(ModeType modeType, string xml, bool force)
        {
            Welnovel.Converter.Logger.EventsLogger.Debug(this, "SetModeXml+");
            try
            {
                if (xml == null) return;
                lock (_commandSync)
                {
                    PanelLog.InfoMessage(Resources.Instrument_MethodTransfering);

                    var stringReader = new StringReader(xml);

                    using (var storedParameters = new Params())
                    {
                        // A fresh ParamInfos is loaded, and a RefParamInfos is built over it. They
                        // resolve metadata for the parsed parameters, whose Param objects are
                        // created without an owning instrument.
                        ParamInfos paramInfos = new ParamInfos();
                        LoadParamInfos(paramInfos);
                        var refParamInfos = new RefParamInfos(paramInfos);

                        Serializer.Deserialize(storedParameters, new XmlTextReader(stringReader), paramInfos, param => GetInfo(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId, storedParameters, paramInfos, refParamInfos, (did, dn, pid, pi) => new Param(did, dn, pid, paramInfos, null), true));
                        // An empty result from the standard format triggers a second parse with
                        // Panel1ModeParser. It needs a new StringReader because the first one has
                        // already been consumed.
                        if (storedParameters.Count == 0)
                        {
                            stringReader = new StringReader(xml);
                            // Если ФВ1, то парсим методом, учитывающим особенности ФВ1
                            Panel1ModeParser.Parse(storedParameters, new XmlTextReader(stringReader), paramInfos, param => GetInfo(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId, storedParameters, paramInfos, refParamInfos, (did, dn, pid, pi) => new Param(did, dn, pid, paramInfos, null), true));
                        }
                        // The hash is taken before filtering because it is written on its own,
                        // right after MethodBeginParam and ahead of every other value.
                        var methodHash = storedParameters["N", 1, MethodHashParamId];

                        // ignoreHashTag is true here, so '#' names are accepted on import. The MSD
                        // mode and the hash are removed because they are handled separately.
                        List<Param> pms = GetParamsForMode(storedParameters, modeType, true)
                                            .Where(p => !Equals(p.Id, MsdModeParam.Id) && !Equals(p.Id.ParamId, MethodHashParamId))
                                            .ToList();

                        // Divisions leave pms here and are written after the main loop. In the
                        // next statement, Count (not Any) makes sure AdjustRemovableDevices runs
                        // for every Devices value. If it added at least one device, the write loop
                        // below runs twice instead of once.
                        List<Param> divs = GetDivisions(pms);

                        // Добавление широко используемых устройств должно привести к добавлению устройств в приборе
                        int iterations = Enum.GetValues(typeof(Devices))
                                             .OfType<Devices>()
                                             .Count(d => AdjustRemovableDevices(pms, Params, d))
                                         > 0
                            ? 2
                            : 1;

                        // Передача запаковок в прибор для отображения в UI процесса передачи метода
                        WriteParams(MethodBeginParam);


                        // Обновляем хэш параметр для устройства Информации о методе
                        if (methodHash != null)
                        {
                            // The hash parameter's Info type is forced to int before it is written
                            // as InputOutput.
                            methodHash.Info.Type = typeof(int);
                            WriteParams(new ParamBundle(methodHash, ParamType.InputOutput));
                        }

                        // With force, every parameter is written, and InputOutput is chosen only
                        // when the category is exactly Config. Without force, a parameter already
                        // in Params is skipped if its value is equal, except on LC, where it is
                        // always reassigned. A parameter not found in Params is written as a new
                        // bundle.
                        for (var i = 0; i < iterations; i++)
                        {
                            foreach (Param par in pms)
                                if (force)
                                    WriteParams(new ParamBundle(par, par.Info.Category == ParamCategory.Config ? ParamType.InputOutput : ParamType.Output));
                                else
                                {
                                    Param p = Params[par.Id];
                                    if (p != null)
                                    {
                                        if (!IsLc)
                                        {
                                            if (ParamComareHelper.IsValueEquals(p, par, param => param.Assigned))
                                            {
                                                continue;
                                            }
                                        }
                                        p.Assigned = par.Assigned;
                                    }
                                    else
                                        WriteParams(new ParamBundle(par, par.Info.Category == ParamCategory.Config ? ParamType.InputOutput : ParamType.Output));
                                }
                        }

                        // Divisions go after all ordinary parameters and before the analysis time
                        // parameters.
                        foreach (Param div in divs)
                            WriteParams(new ParamBundle(div, div.Info.Category == ParamCategory.Config ? ParamType.InputOutput : ParamType.Output));

                        // ToArray takes a snapshot of the dictionary's values, so the loop does
                        // not run over the live collection while writing.
                        foreach (var p in _analysisTimeParams.Values.ToArray())
                        {
                            WriteParams(new ParamBundle(p, p.Info.Category == ParamCategory.Config ? ParamType.InputOutput : ParamType.Output));
                        }


                        // Завершение трансфера и обновление параметров и энергозависимой памяти. 
                        WriteParams(MethodFinishParam);

                        // The MSD mode is read from storedParameters because pms excluded it, and
                        // it is applied after the finish marker. A non-string value becomes null
                        // through 'as'.
                        if (IsMsdPresent)
                        {
                            Param msdMode = storedParameters[MsdModeParam.Id];
                            if (msdMode != null) _msdProcessor.Mode = msdMode.Assigned as string;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{DBAEA976-715C-44A4-AADD-C2D6B4720165}");
            }
            Welnovel.Converter.Logger.EventsLogger.Debug(this, "SetModeXml-");
        }

        /// <summary>
        /// Lookup order: paramInfos by id first, then the IdInfo of the matching RefParamInfos
        /// entry. If neither gives a result, a default info is built with DeviceCategory.LC and an
        /// empty third argument.
        /// </summary>
        private static ParamInfo GetInfoForMode(string deviceId, string paramId, ParamInfos paramInfos, RefParamInfos refParamInfos)
        {
            var id = new Id(deviceId, paramId);
            ParamInfo info = paramInfos[id];
            if (info != null) return info;

            var defInfo = new ParamInfo(deviceId, paramId, new DeviceInfo(deviceId, DeviceCategory.LC, ""));

            if (refParamInfos[id] == null) return defInfo;
            IdInfo refInfo = refParamInfos[id].IdInfo;
            if (refInfo != null)
            {
                return refInfo.ParamInfo;
            }
            return defInfo;
        }

        #region Adjusters

        /// <summary>
        /// Maps the device kind to its device id; an unmapped value throws, which SetModeXml
        /// catches and logs. It adds devices until the instrument's highest real device number
        /// reaches the stored one, with columns capped at 6. Example: stored J numbers go up to 8
        /// and the instrument has real columns up to 3, so min(6, 8) = 6, three columns are added
        /// and the method returns true.
        /// </summary>
        private bool AdjustRemovableDevices(IList<Param> storedParams, IList<Param> deviceParams, Devices device)
        {
            string deviceId;
            switch (device)
            {
                case Devices.ManualValve:
                    deviceId = ManualValveDeviceId;
                    break;
                case Devices.ExternalDevice:
                    deviceId = ExternalDeviceId;
                    break;
                case Devices.FlowMeter:
                    deviceId = FlowMeterDeviceId;
                    break;
                case Devices.GasRegulator:
                    deviceId = GasRegulatorDeviceId;
                    break;
                case Devices.Column:
                    deviceId = "J";
                    break;
                case Devices.Valve:
                    deviceId = "V";
                    break;
                case Devices.DG:
                    deviceId = "DG";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }

            int storedDevicesCount = GetDevecesCount(storedParams, deviceId);

            storedDevicesCount = device == Devices.Column ? Math.Min(6, storedDevicesCount) : storedDevicesCount;

            int deviceDevicesCount = GetDevecesCount(deviceParams, deviceId, param => param.IsReal);

            for (var i = 0; i < storedDevicesCount - deviceDevicesCount; i++)
            {
                ((IInstrumentAddDeviceSupport)this).AddDevice(device);
                EventsLogger.Debug(this, "Add Device {0}", device);
            }

            return storedDevicesCount > deviceDevicesCount;
        }

        /// <summary>
        /// Returns the highest DeviceNumber among the matching parameters, not how many there are.
        /// Numbers 1 and 4 give 4, and no match gives 0. A null predicate accepts every parameter
        /// with the device id.
        /// </summary>
        private static int GetDevecesCount(IList<Param> @params, string deviceId, Predicate<Param> predicate = null)
        {
            Param[] deviceParams = @params.Where(p => p.Id.DeviceId == deviceId && (predicate == null || predicate(p))).ToArray();

            if (!deviceParams.Any())
                return 0;

            return deviceParams.Max(p => p.Id.DeviceNumber);
        }

        #endregion
        #endregion
    }
}
