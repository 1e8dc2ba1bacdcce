/*
 * Exposes the air calculation settings as typed properties stored in an Extras collection. Unit
 * strings and the normal-conditions flag are read and written straight through on every access.
 * The reference temperature and pressure live in ConvertionValue objects that the constructor
 * seeds from the extras and that are copied back on each change. Air.Run reads their Unified
 * values as K and kPa.
 */
using Welnovel.Chromatogram.Air.Process.Helpers;
using Welnovel.Chromatogram.Air.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Air.Process
{
    public class AirSettings
    {
        /// <summary>
        /// These hold the default setting values, and each property passes its Extra to Extras.Item
        /// on every read and write.
        /// </summary>
        private static readonly Extra SampleVolumeUnitExtra = new Extra
        {
            Key = "SampleVolumeUnit",
            Name = Resources.Extra_SampleVolumeUnit,
            Value = Resources.Volume_Liter
        };

        private static readonly Extra ExtractVolumeUnitExtra = new Extra
        {
            Key = "ExtractVolumeUnit",
            Name = Resources.Extra_ExtractVolumeUnit,
            Value = Resources.Volume_milliLiter
        };

        private static readonly Extra CalibrationMassUnitExtra = new Extra
        {
            Key = "CalibrationMassUnit",
            Name = Resources.Extra_CalibrationMassUnit,
            Value = Resources.Mass_microGram
        };

        private static readonly Extra CalculationConcentrationUnitExtra = new Extra
        {
            Key = "CalculationConcentrationUnit",
            Name = Resources.Extra_CalculationConcentrationUnit,
            Value = Resources.Concentration_milliGramMeter3
        };

        private static readonly Extra ToNormalConditionsExtra = new Extra
        {
            Key = "ToNormalConditions",
            Name = Resources.Extra_ToNormalConditions,
            Value = true
        };

        private static readonly Extra TemperatureUnitExtra = new Extra
        {
            Key = "TemperatureUnit",
            Name = Resources.Extra_Temperature,
            Value = Resources.Temperature_Celsius
        };

        private static readonly Extra TemperatureValueExtra = new Extra
        {
            Key = "TemperatureValue",
            Name = Resources.Extra_Temperature,
            Value = 0.0
        };

        private static readonly Extra PressureUnitExtra = new Extra
        {
            Key = "PressureUnit",
            Name = Resources.Extra_Pressure,
            Value = Resources.Pressure_kiloPascal
        };

        private static readonly Extra PressureValueExtra = new Extra
        {
            Key = "PressureValue",
            Name = Resources.Extra_Pressure,
            Value = 101.325
        };

        public string SampleVolumeUnit
        {
            // The cast throws InvalidCastException if the stored value is not a string, while a
            // null value passes through as null.
            get { return (string) Extras.Item(SampleVolumeUnitExtra).Value; }
            set { Extras.Item(SampleVolumeUnitExtra).Value = value; }
        }

        public string ExtractVolumeUnit
        {
            get { return (string)Extras.Item(ExtractVolumeUnitExtra).Value; }
            set { Extras.Item(ExtractVolumeUnitExtra).Value = value; }
        }

        public string CalibrationMassUnit
        {
            get { return (string) Extras.Item(CalibrationMassUnitExtra).Value; }
            set { Extras.Item(CalibrationMassUnitExtra).Value = value; }
        }

        public string CalculationConcentrationUnit
        {
            get { return (string) Extras.Item(CalculationConcentrationUnitExtra).Value; }
            set { Extras.Item(CalculationConcentrationUnitExtra).Value = value; }
        }

        public bool ToNormalConditions
        {
            // Unboxing to bool throws if the stored value is null or is not a boolean.
            get { return (bool) Extras.Item(ToNormalConditionsExtra).Value; }
            set { Extras.Item(ToNormalConditionsExtra).Value = value; }
        }

        /// <summary>
        /// Returns the live object, so changing its Unit or Converted writes both back to the
        /// extras through the handler set up in the constructor.
        /// </summary>
        public Temperature Temperature
        {
            get { return _temperature; }
        }

        public Pressure Pressure
        {
            get { return _pressure; }
        }

        /// <summary>
        ///     Доступ к внешним данным
        /// </summary>
        protected Extras Extras { get; private set; }

        /// <summary>
        /// The _temperature and _pressure initializers run before this body, so both objects exist
        /// here although they are declared at the end of the class.
        /// </summary>
        public AirSettings(Extras extras)
        {
            Extras = extras;
            Extras.Item(SampleVolumeUnitExtra);
            Extras.Item(ExtractVolumeUnitExtra);
            Extras.Item(CalibrationMassUnitExtra);
            Extras.Item(CalculationConcentrationUnitExtra);
            Extras.Item(ToNormalConditionsExtra);

            // Unit must be set before Converted, because Converted is interpreted in the current
            // unit. With the defaults °C and 0.0 the stored Unified becomes 273 K, whereas the
            // reverse order would store 0 K. The (double) unbox throws if the extra holds anything
            // but a boxed double.
            _temperature.Unit = (string) Extras.Item(TemperatureUnitExtra).Value;
            _temperature.Converted = (double) Extras.Item(TemperatureValueExtra).Value;
            // Subscribing after seeding keeps the seeding writes from echoing back. The handler
            // stores the value in the current unit, so switching from °C to K with 273 K unified
            // writes K and 273.
            _temperature.PropertyChanged += (sender, args) =>
            {
                Extras.Item(TemperatureUnitExtra).Value = _temperature.Unit;
                Extras.Item(TemperatureValueExtra).Value = _temperature.Converted;
            };

            _pressure.Unit = (string) Extras.Item(PressureUnitExtra).Value;
            _pressure.Converted = (double) Extras.Item(PressureValueExtra).Value;
            // Pressure uses the same write-back as temperature. The defaults kPa and 101.325 need
            // no conversion because kPa is the unified pressure unit.
            _pressure.PropertyChanged += (sender, args) =>
            {
                Extras.Item(PressureUnitExtra).Value = _pressure.Unit;
                Extras.Item(PressureValueExtra).Value = _pressure.Converted;
            };
        }

        public static AirSettings Init(Extras extras)
        {
            return new AirSettings(extras);
        }

        private readonly Temperature _temperature = new Temperature();
        private readonly Pressure _pressure = new Pressure();
    }
}
