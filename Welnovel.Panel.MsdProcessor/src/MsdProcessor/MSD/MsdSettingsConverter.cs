/*
 * Converts stored MSD settings into the communication layer's Method. The settings first go
 * through MSDSettingsHelper.ToDeviceMethod, and the resulting device method is copied field by
 * field into Method, its segments and their scans. That device method is also returned to the
 * caller through the out parameter. A separate helper derives configuration flags from the same
 * settings.
 */
using System;
using System.Linq;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Panel.MsdProcessor.MSD
{
    internal static class MsdSettingsConverter
    {
        /// <summary>
        /// SettingsId becomes TuneKey and ScanLength becomes Duration, with no unit conversion.
        /// </summary>
        private static MethodScan CreateScan(DeviceScan scan)
        {
            return new MethodScan
            {
                Duration = scan.ScanLength,
                MinMass = scan.MinMass,
                MaxMass = scan.MaxMass,
                IsNegativeIons = scan.IsNegativeIons,
                IsSim = scan.IsSim,
                TuneKey = scan.SettingsId
            };
        }

        /// <summary>
        /// BeginTime is read as minutes, so a segment starting at 2.5 becomes 2 minutes 30 seconds.
        /// Scans keep their order.
        /// </summary>
        private static MethodSegment CreateSegment(DeviceSegment segment)
        {
            return new Welnovel.Msd.Communication.Scanning.MethodSegment
            {
                BeginTime = TimeSpan.FromMinutes(segment.BeginTime),
                IsCatodeOn = segment.IsCatodeOn,
                EmissionCurrent = segment.EmissionCurrent,
                Gain = segment.Gain,
                Scans = segment.Scans.Select(CreateScan).ToList()
            };
        }

        public static Method CreateMethod(A4MSDSettings settings, MSConfig config, out DeviceMethod a4Method)
        {
            // The device method is built first because every later field except IsFastSim is read
            // from it rather than from the settings.
            a4Method = MSDSettingsHelper.ToDeviceMethod(settings, config.SessionTime, config.DirectInputPresent, config.ScanConverter);

            var method = new Method
            {
                IsFastSim = settings.IsFastScan,
                AnalyseTime = TimeSpan.FromMinutes(a4Method.AnalysisTime),
                IonSourceTemperature = a4Method.IonSourceTemperature,
                TransitionLineTemperature = a4Method.TransitionLineTemperature,
                CalibrationGas = (CalibrationGas) a4Method.CalibrationGas
            };

            var deviceChemicalIonization = a4Method.ChemicalIonization;

            // Chemical ionization is optional; when the device method has none, it is not assigned
            // here.
            if(deviceChemicalIonization != null)
            {
                method.ChemicalIonization = new ChemicalIonization
                {
                    GasReagent = (GasReagent)deviceChemicalIonization.GasReagent,
                    GasReagentInlet = deviceChemicalIonization.GasReagentInlet,
                    GasReagentFlow = deviceChemicalIonization.GasReagentFlow
                };
            }

            var directInputIsoterms = a4Method.DirectInputIsoterms;

            if(directInputIsoterms != null)
            {
                foreach(var isoterm in directInputIsoterms)
                {
                    // Speed and Value are cast down to byte and ushort. Time is read as seconds,
                    // unlike segment BeginTime, which uses minutes.
                    method.DirectInputIsotherms.Add(new DirectInputIsotherm
                    {
                        Rate = (byte)isoterm.Speed,
                        Value = (ushort)isoterm.Value,
                        Time = TimeSpan.FromSeconds(isoterm.Time)
                    });
                }
            }

            foreach(var segment in a4Method.Segments)
            {
                method.Segments.Add(CreateSegment(segment));
            }

            return method;
        }

        public static ConfigurationParams GetConfigurationParams(A4MSDSettings settings)
        {
            // Starts with no flags set; only gas reagent inlet 2 adds ExtCryoTrapUsed, and any
            // other inlet returns the empty value.
            var result = (ConfigurationParams)0;

            if(settings.GasReagentInlet == 2)
            {
                result |= ConfigurationParams.ExtCryoTrapUsed;
            }

            return result;
        }


    }
}
