/*
 * Moves values between a sampler mode's items and autosampler properties by reflection, with the
 * fixed table below as the only link from item Id to property name. In both directions, items
 * whose Id is not in the table are skipped, so the table alone decides which properties are
 * touched. Argument order picks the direction: mode first writes into the autosampler, autosampler
 * first writes into the mode.
 */
using System.Collections.Generic;
using Welnovel.Panel.MelsaNia.Model;

namespace ZensaTia.Peripheral
{
    /// <summary>
    /// Copies a sampler mode to the autosampler model (before TransferMode) and back (the mode tab
    /// reads the device's current method); each mode item Id stands for one Autosampler property.
    /// </summary>
    public static class ModeHelper
    {
        /// <summary>
        /// Keys are mode item Ids and values are public Autosampler property names; some pairs
        /// share a name and others differ, for example SamplePumps maps to PlungerTimes.
        /// </summary>
        private static readonly Dictionary<string, string> Properties = new Dictionary<string, string>
        {
            { "SolAPrevWash", "SolventAPrewashes" },
            { "SolAPostWash", "SolventAPostWashes" },
            { "SolAWashVolume", "SolventAWashVolume" },
            { "SolBPrevWash", "SolventBPreWashes" },
            { "SolBPostWash", "SolventBPostWashes" },
            { "SolBWashVolume", "SolventBWashVolume" },
            { "SampleWash", "SampleWashes" },
            { "SampleWashVolume", "SampleWashVolume" },
            { "SamplePumps", "PlungerTimes" },
            { "PumpVolume", "PlungerVolume" },
            { "ViscosityDelay", "ViscosityDelayTime" },
            { "PreDwellTime", "PreInjectionDwell" },
            { "PostDwellTime", "PostInjectionDwell" },
            { "InjectionMode", "InjectionMode" },
            { "InfixSpeed", "PlungerSpeed" },
            { "SampleSpeed", "AspirationSpeed" },
            { "InjectionSpeed", "InjectionSpeed" },
            { "L2Volume", "L2Volume" },
            { "L3Volume", "L3Volume" },
            { "PushRodAirVolume", "AirgapVolume" },
            { "AirVolume1", "L1AirgapVolume" },
            { "AirVolume2", "L2AirgapVolume" },
            { "AirVolume3", "L3AirgapVolume" },
            { "StirTime", "MixingTime" },
            { "HeatTemperature", "HeatingTemperature" },
            { "HeatTime", "HeatingTime" },
        };

        public static void CopyMode(SamplerMode mode, Autosampler autosampler)
        {
            foreach (var item in mode.Items)
            {
                string name;
                if (!Properties.TryGetValue(item.Id, out name)) continue;
                var property = typeof(Autosampler).GetProperty(name);
                // The item value is converted to the property's type before assignment, so a value
                // that cannot be converted throws; a mapped name with no public property leaves
                // property null, and this line then throws.
                property.SetValue(autosampler, System.Convert.ChangeType(item.GetValue<object>(null), property.PropertyType));
            }
        }

        public static void CopyMode(Autosampler autosampler, SamplerMode mode)
        {
            foreach (var item in mode.Items)
            {
                string name;
                if (!Properties.TryGetValue(item.Id, out name)) continue;
                // This direction applies no conversion, so the item receives the value in the
                // autosampler property's own type.
                item.SetValue(typeof(Autosampler).GetProperty(name).GetValue(autosampler));
            }
        }
    }
}
