/*
 * Exposes a checkup run's settings as get-only members, so code holding this interface can read
 * them but not change them. Values are typed by the ModuleType and PressureUnits enums declared
 * alongside. Noise options come through a separate INoiseSettings object, which, unlike this
 * interface, has setters.
 */
using System.Collections.Generic;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Chromatogram.Checkup.Process
{
    public interface ICheckupSettings
    {
        string InstrumentType { get; }

        bool LoadLastBaseline { get; }

        string ChromatogramsForCalc { get; }

        /// <summary>
        /// Returns a sequence and sits next to the ChromatogramsForCalc string. The interface does
        /// not tie the two together, so each implementation decides how they match.
        /// </summary>
        IEnumerable<string> GetChromatogramsForCalc();

        string ChromatogramsForSignalChangeCalc { get; }

        ModuleType ModuleType { get; }

        uint ChromatographNumber { get; }

        string ChromatographSerialNumber { get; }

        uint ModuleNumber { get; }

        bool IsModule { get; }

        bool CalcAnalysisSensivity { get; }

        bool CalcSignalChange { get; }

        ConcentrationUnits ConcentrationUnit { get; }

        string ReferenceName { get; }

        bool GasFlowFromDetector { get; }

        bool AmbientPressureFromDetector { get; }

        bool AmbientTemperatureFromDetector { get; }

        int DpcIndex { get; }

        CalcLimitsMode CalcLimitsMode { get; }

        bool CalcAnormals { get; }

        double Division { get; }

        string BaseLineChromatogram { get; }

        double DivisionCoefficient { get; }

        double GasFlow { get; }

        double Temperature { get; }

        double Pressure { get; }

        double PressureView { get; }

        bool IsColumnCapillary { get; }

        bool IsInjectedWithAutosampler { get; }

        double Volume { get; }

        double FlowSpeed { get; }

        bool CalcLimits { get; }

        int YearOfIssue { get; }

        string InstrumentOwner { get; }

        double AmbientTemperature { get; }

        double RelativeHumidity { get; }

        double SupplyVoltage { get; }

        double AmbientPressure { get; }

        double AmbientPressureView { get; }

        PressureUnits PressureUnits { get; }

        /// <summary>
        /// This interface and the noise settings both declare InstrumentType and Document. Nothing
        /// here keeps the two pairs equal.
        /// </summary>
        INoiseSettings NoiseSettings { get; }

        string Document { get; }
    }
}
