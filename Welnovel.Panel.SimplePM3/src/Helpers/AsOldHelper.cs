/*
 * Copies the settings of an AsOldMode into the matching "AS" entries of a Params set for one
 * autosampler number. SetParams calls SetParamValue once per setting and names the target entry;
 * most names match the property, but RinsePumpingCount goes to "CountInRinse" and Volume goes to
 * "InputProbeVolume". SetParamValue looks the entry up by device "AS", the given number and the
 * name. If the entry is missing, that setting is skipped silently; otherwise it sets the entry's
 * type and then its assigned value.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Periphery.Common.Helpers;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    internal static class AsOldHelper
    {
        public static void SetParams(this AsOldMode mode, Params masterParams, int asNumber)
        {
            SetParamValue<int>(masterParams, "FirstVial", asNumber, mode.FirstVial);
            SetParamValue<int>(masterParams, "LastVial", asNumber, mode.LastVial);
            SetParamValue<int>(masterParams, "InjectionsCount", asNumber, mode.InjectionsCount);
            SetParamValue<int>(masterParams, "RinseTime", asNumber, mode.RinseTime);
            SetParamValue<int>(masterParams, "PumpingCount", asNumber, mode.PumpingCount);
            SetParamValue<int>(masterParams, "CountInRinse", asNumber, mode.RinsePumpingCount);
            SetParamValue<double>(masterParams, "TopAirVolume", asNumber, mode.TopAirVolume);
            SetParamValue<double>(masterParams, "SolventVolume", asNumber, mode.SolventVolume);
            SetParamValue<double>(masterParams, "MiddleAirVolume", asNumber, mode.MiddleAirVolume);
            SetParamValue<double>(masterParams, "InputProbeVolume", asNumber, mode.Volume);
            SetParamValue<double>(masterParams, "BottomAirVolume", asNumber, mode.BottomAirVolume);
            SetParamValue<double>(masterParams, "RinseLinerVolume", asNumber, mode.RinseLinerVolume);
            SetParamValue<int>(masterParams, "FillSpeed", asNumber, mode.FillSpeed);
            SetParamValue<int>(masterParams, "InputSpeed", asNumber, mode.InputSpeed);
            SetParamValue<int>(masterParams, "InjectionTime", asNumber, mode.InjectionTime);
        }

        private static void SetParamValue<T>(Params masterParams, string paramName, int number, T value)
        {
            var param = masterParams["AS", number, paramName];
            if (param == null)
                return;
            // The type comes from the generic argument chosen at the call site: int for counts,
            // times and speeds, double for volumes.
            param.Info.Type = typeof(T);
            param.Assigned = value;
        }
    }
}
