/*
 * Calculates the sample dilution factor for air analysis from four numeric inputs stored as extras
 * and the unit choices held in AirSettings. Init registers the inputs, Clear removes them from the
 * chromatogram, and Run calls Init, converts the inputs through the Helpers rule tables and writes
 * the result to Sample.Dilution.
 */
using Welnovel.Chromatogram.Air.Process.Helpers;
using Welnovel.Chromatogram.Air.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Air.Process
{
    internal static class Air
    {
        private static readonly Extra ExtractVolumeExtra = new Extra
        {
            Key = "ExtractVolume",
            Name = Resources.Extra_ExtractVolume,
            Group = "Input",
            Value = 1.0
        };

        private static readonly Extra SampleVolumeExtra = new Extra
        {
            Key = "SampleVolume",
            Name = Resources.Extra_SampleVolume,
            Group = "Input",
            Value = 1.0
        };

        private static readonly Extra SamplingTemperatureExtra = new Extra
        {
            Key = "SamplingTemperature",
            Name = Resources.Extra_SamplingTemperature,
            Group = "Input",
            Value = 20.0
        };

        private static readonly Extra SamplingPressureExtra = new Extra
        {
            Key = "SamplingPressure",
            Name = Resources.Extra_SamplingPressure,
            Group = "Input",
            Value = 101.325
        };

        internal static void Init(PluginData data)
        {
            if (data == null) return;
            // In the management program the inputs are only registered through PluginHelper, and
            // no chromatogram is touched.
            if (data.Program == Program.Management)
            {
                PluginHelper.DoAction(PluginHelper.ActionType.AddExtra, ExtractVolumeExtra);
                PluginHelper.DoAction(PluginHelper.ActionType.AddExtra, SampleVolumeExtra);
                PluginHelper.DoAction(PluginHelper.ActionType.AddExtra, SamplingTemperatureExtra);
                PluginHelper.DoAction(PluginHelper.ActionType.AddExtra, SamplingPressureExtra);
                return;
            }
            var extras = data.Package.Chromatogram.Extras;
            extras.Item(ExtractVolumeExtra);
            extras.Item(SampleVolumeExtra);
            extras.Item(SamplingTemperatureExtra);
            extras.Item(SamplingPressureExtra);
        }

        internal static void Clear(PluginData data)
        {
            if (data == null) return;
            if (data.Program == Program.Management) return;
            var extras = data.Package.Chromatogram.Extras;
            extras.Remove(extras[ExtractVolumeExtra]);
            extras.Remove(extras[SampleVolumeExtra]);
            extras.Remove(extras[SamplingTemperatureExtra]);
            extras.Remove(extras[SamplingPressureExtra]);
        }

        internal static void Run(
            PluginData data, AirSettings settings, ILog log,
            System.Action checkCancel)
        {
            Init(data);
            var chromatogram = data.Package.Chromatogram;
            var extras = chromatogram.Extras;

            // A value that is not a boxed double reads as 0, and an unknown unit string falls back
            // to the identity rule, so the value is then taken as microliters.
            var extractVolume = (extras.Item(ExtractVolumeExtra).Value as double?) ?? 0;
            extractVolume = Volume.Rules[settings.ExtractVolumeUnit].ToUnified(extractVolume);

            var sampleVolume = (extras.Item(SampleVolumeExtra).Value as double?) ?? 0;
            // Scaling the microliter result by 0.000001 gives liters, so 1 ml over 1 l yields
            // 1000. A zero sample volume gives infinity, or NaN when the extract is zero too.
            sampleVolume = Volume.Rules[settings.SampleVolumeUnit].ToUnified(sampleVolume) * 0.000001;

            var dilution = extractVolume/sampleVolume;
            if(settings.ToNormalConditions)
            {
                // The sampling temperature and pressure are read in the units chosen for the
                // reference values in AirSettings, not in units of their own.
                var temperature = (extras.Item(SamplingTemperatureExtra).Value as double?) ?? 0;
                temperature = Temperature.Rules[settings.Temperature.Unit].ToUnified(temperature);

                var pressure = (extras.Item(SamplingPressureExtra).Value as double?) ?? 0;
                pressure = Pressure.Rules[settings.Pressure.Unit].ToUnified(pressure);

                // Sampled at 20 °C (293 K) and 101.325 kPa against a 0 °C reference at the same
                // pressure, k = 273/293 ≈ 0.932, so a dilution of 1000 becomes about 1073.
                var k = pressure/temperature*(settings.Temperature.Unified/settings.Pressure.Unified);
                dilution /= k;
            }

            // With the default µg and mg/m3 units both factors are 1. A µg/m3 result unit
            // multiplies the result by 1000, and a ng calibration unit divides it by 1000.
            var mass = Mass.Rules[settings.CalibrationMassUnit].ToUnified(1000);
            var concentration = Concentration.Rules[settings.CalculationConcentrationUnit].FromUnified(1);
            chromatogram.Sample.Dilution = dilution*mass*concentration;
        }
    }
}
