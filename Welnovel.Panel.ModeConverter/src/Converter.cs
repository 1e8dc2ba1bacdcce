/*
 * Upgrades a saved chromatogram method file in place. The package is read, its instrument
 * parameter XML is parsed into Params and rewritten by two passes, and the package is saved back
 * over the original path with a version marker. Convert drives the sequence: ConvertParams first
 * moves and renumbers port and column assignments, then TableConvertParams adds one to the integer
 * Assigned value of a fixed set of device and parameter pairs through the ProcessParams and
 * ConvertParam extension helpers. The file is renamed to .bak before anything is written, and any
 * later exception moves the backup back unless that restore itself fails.
 */
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Common;
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;

namespace Welnovel.Panel.ModeConverter
{
    public static class Converter
    {
        /// <summary>
        /// Key of the package extra that records the conversion, and the value written into it; a
        /// file whose extra already holds this value is skipped.
        /// </summary>
        private const string IsConverted = "IsModeConverted";
        private const string UpToVersion = "596";

        private const string PortDeviceId = "P";
        private const string VaporizerDeviceId = "I";
        private const string ColumnDeviceId = "J";
        private const string VaporizerParamId = "Vaporizer";
        private const string InPortParamId = "InPort";

        /// <summary>
        /// Suffix of the backup copy, which stays next to the method after a successful run.
        /// </summary>
        private const string BakExtension = ".bak";

        /// <summary>
        /// Template entry used to look up the conversion marker among the package extras.
        /// </summary>
        private static readonly Extra IsConvertedExtra = new Extra { Key = IsConverted, Value = string.Empty };

        /// <summary>
        /// Converts one method file, reporting progress and exceptions through onMessage when it is
        /// given. It never rethrows, so a failure is visible only as a message.
        /// </summary>
        public static void Convert(string method, Action<string> onMessage = null)
        {
            // Set only after the rename succeeds, so the catch block restores a backup only when
            // this call made one.
            bool moved = false;
            try
            {
                if (onMessage != null)
                {
                    onMessage(string.Format("Convert: {0}", method));
                }

                // The whole package is loaded into memory before the rename, which is what allows
                // it to be rewritten to the original path afterwards.
                var package = ChromatogramPackageSerializer.Deserialize(method,
                    ChromatogramPackageDepth.FullPackage);
                var extra = package.Chromatogram.Extras.Item(IsConvertedExtra);

                // Already converted, so nothing is renamed or written. A Value that is not a
                // string compares unequal, and such a file is converted.
                if (extra.Value as string == UpToVersion) return;

                // File.Move throws if a .bak file from an earlier run already exists; moved is
                // still false then, so the catch leaves the original in place.
                File.Move(method, method + BakExtension);
                moved = true;

                var instrument = package.Chromatogram.InstrumentXml;
                using (var @params = new Params())
                {
                    Welnovel.Panel.Common.Serializer.Deserialize(@params, XmlReader.Create(new StringReader(instrument)),
                        new ParamInfos());
                    ConvertParams(@params);

                    TableConvertParams(@params);

                    var writer = new StringWriter();
                    // The rewritten parameters replace the instrument XML only in the in-memory
                    // package; the disk is not touched until the package is serialized below.
                    Welnovel.Panel.Common.Serializer.Serialize(@params,
                        new XmlTextWriter(writer),
                        @params.PluginId, "Converted");
                    package.Chromatogram.InstrumentXml = writer.ToString();

                    // The marker is set before saving, so it is stored in the same write as the
                    // converted parameters. A later call on this file returns early, which keeps
                    // the one-step increments from being applied twice.
                    extra.Value = UpToVersion;
                    // Only the final write runs inside the impersonation scope; the rename and the
                    // restore run under the current identity.
                    using (SecureUser.Impersonate())
                    {
                        ChromatogramPackageSerializer.Serialize(package, method);
                    }
                }
            }
            catch (Exception ex)
            {
                if (onMessage != null)
                {
                    onMessage(ex.ToString());
                }
                if (moved)
                {
                    try
                    {
                        // A partly written file may already exist at the original path, and
                        // File.Move does not overwrite, so it is deleted first. If this fails, the
                        // error is reported and the backup keeps its .bak name.
                        if (File.Exists(method)) File.Delete(method);
                        File.Move(method + BakExtension, method);
                    }
                    catch (Exception restoreEx)
                    {
                        if (onMessage != null)
                        {
                            onMessage(restoreEx.ToString());
                        }
                    }
                }
            }
        }

        private static void ConvertParams(Params @params)
        {
            // ToArray takes a snapshot so that the collection can be changed inside the loop.
            var vaporizers = @params.Where(p => p.Id.DeviceId == VaporizerDeviceId).ToArray();

            foreach (var param in vaporizers)
            {
                @params.Remove(param);
                var newParam = new Param(PortDeviceId, param.Id.DeviceNumber, param.Id.ParamId, new ParamInfos())
                {
                    Assigned = param.Assigned
                };
                @params[PortDeviceId, param.Id.DeviceNumber, param.Id.ParamId] = newParam;
            }

            if (vaporizers.Any())
            {
                // The loop covers 1 up to the highest number, not just the numbers present:
                // vaporizers 1 and 3 give P1, P2 and P3 Vaporizer assigned 1, 2 and 3. A highest
                // number of zero or below gives no iterations.
                var count = vaporizers.Max(i => i.Id.DeviceNumber);
                for (int i = 0; i < count; i++)
                {
                    var port = @params.FirstOrDefault(p => p.Id.DeviceId == PortDeviceId && 
                        p.Id.DeviceNumber == (i+1) && p.Id.ParamId == VaporizerParamId);
                    if (port == null)
                    {
                        port = new Param(PortDeviceId, i+1, VaporizerParamId, new ParamInfos());
                        @params.Add(port);
                    }
                    // This runs after the move, so a moved parameter whose id was Vaporizer has
                    // its copied value replaced.
                    port.Assigned = i + 1;
                }
            }

            var columns = @params.Where(p => p.Id.DeviceId == ColumnDeviceId).ToArray();
            if (columns.Any())
            {
                var count = columns.Max(i => i.Id.DeviceNumber);
                for (int i = 0; i < count; i++)
                {
                    var port = @params.FirstOrDefault(p => p.Id.DeviceId == ColumnDeviceId && 
                        p.Id.DeviceNumber == (i+1) && p.Id.ParamId == InPortParamId);
                    if (port == null)
                    {
                        port = new Param(ColumnDeviceId, i+1, InPortParamId, new ParamInfos());
                        @params.Add(port);
                    }
                    // Column assignments start at zero, unlike the vaporizer ones: with columns up
                    // to 2, J1 InPort becomes 0 and J2 InPort becomes 1.
                    port.Assigned = i;
                }
            }
        }

        /// <summary>
        /// Adds one to the integer Assigned value of every parameter that matches a fixed list of
        /// device id and param id pairs, at any device number. Each pair appears once, so a
        /// matching parameter is increased exactly once per call. Devices absent from the
        /// parameters are skipped.
        /// </summary>
        private static void TableConvertParams(Params @params)
        {
            const string DeviceFid = "FID";
            const string DevicePid = "PID";
            const string DeviceFpd = "FPD";
            const string DeviceEcd = "ECD";
            const string DeviceNpd = "NPD";
            const string DeviceTcd = "TCD";
            const string DeviceCcd = "CCD";
            const string DevicePdd = "PDD";
            const string DeviceHid = "HID";
            const string DeviceP = "P";
            const string DeviceJ = "J";
            const string DeviceV = "V";
            const string DeviceNcs = "NCS";
            const string DeviceTl = "TL";
            const string DeviceRv = "RV";
            const string DeviceGi = "GI";
            const string DeviceMv = "MV";
            const string DevicePr = "PR";
            const string DeviceEd = "ED";
            const string DeviceVv = "VV";
            const string DeviceVvt = "VVT";
            const string ParamThermostat = "Thermostat";
            const string ParamRegulator = "Regulator";
            const string ParamRegulator1 = "RegulatorFirst";
            const string ParamRegulator2 = "RegulatorSecond";
            const string ParamRegulator3 = "RegulatorThird";

            // The device groups carry different param ids: FID, NPD, FPD, P and J cover Regulator
            // through RegulatorThird, while PDD, HID, RV, MV, VV and VVT have only Thermostat.
            var device = DeviceFid;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator2, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator3, p => p.ConvertParam<int>(v => v + 1));
            
            device = DeviceNpd;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator2, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator3, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceFpd;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator2, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator3, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceEcd;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));

            device = DevicePid;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));
            
            device = DeviceTcd;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator2, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceCcd;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator2, p => p.ConvertParam<int>(v => v + 1));

            device = DevicePdd;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceHid;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceP;
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator2, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator3, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceJ;
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator2, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator3, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceV;
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceNcs;
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceTl;
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceRv;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceMv;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceVv;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));
            
            device = DeviceVvt;
            ProcessParams(@params, device, ParamThermostat, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceGi;
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));

            device = DevicePr;
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));

            device = DeviceEd;
            ProcessParams(@params, device, ParamRegulator, p => p.ConvertParam<int>(v => v + 1));
            ProcessParams(@params, device, ParamRegulator1, p => p.ConvertParam<int>(v => v + 1));
        }

        /// <summary>
        /// Converts Assigned to T with Convert.ChangeType, applies modifier and stores the result
        /// back, so an Assigned of the string "2" becomes the int 3. A null or non-numeric Assigned
        /// throws, which aborts the whole file and restores the backup.
        /// </summary>
        private static void ConvertParam<T>(this Param param, Func<T, T> modifier)
        {
            var value = (T)System.Convert.ChangeType(param.Assigned, typeof(T));
            param.Assigned = modifier(value);
        }

        private static void ProcessParams(this Params @params, 
            string deviceId, string paramId, Action<Param> todo)
        {
            var items = @params.Where(p => p.Id.DeviceId == deviceId && p.Id.ParamId == paramId);
            foreach (var item in items)
            {
                todo(item);
            }
        }
    }
}
