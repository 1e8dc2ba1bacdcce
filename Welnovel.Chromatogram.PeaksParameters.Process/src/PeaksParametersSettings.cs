/*
 * Gives a typed view of the plugin settings held in an Extras collection. Each property reads and
 * writes its own entry through the ExtraValue helpers, keyed by the property name, and falls back
 * to a default when the entry is missing or has a different type. A NoiseSettings object is built
 * over the same Extras and chromatogram.
 */
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.PeaksParameters.Process.Helpers;
using Welnovel.Chromatogram.PeaksParameters.Process.Properties;
using System.Reflection;


namespace Welnovel.Chromatogram.PeaksParameters.Process
{
    public class PeaksParametersSettings
    {
        private readonly Extras _extras;

        public PeaksParametersSettings(Extras extras, Model.Chromatogram chromatogram)
        {
            _extras = extras;
            NoiseSettings = new NoiseSettings(_extras, chromatogram);
        }

        public NoiseSettings NoiseSettings { get; private set; }

        public double ColumnLength
        {
            // Defaults to 50. CalcPlates divides this value by 100 before using it.
            get { return MethodBase.GetCurrentMethod().GetValue(_extras, 50.0); }
            set { MethodBase.GetCurrentMethod().Setvalue(_extras, value, Resources.PeaksParametersSettings_ColumnLength); }
        }

        public PlatesCalcMethod PlatesCalcMethod
        {
            // The enum is stored as an int. The getter reads an int with default 0 and casts it,
            // so a missing entry, or one holding another type, gives the member whose value is 0.
            get { return (PlatesCalcMethod)MethodBase.GetCurrentMethod().GetValue(_extras, 0); }
            set { MethodBase.GetCurrentMethod().Setvalue(_extras, (int)value, ""); }
        }

        public double HoldUpTime
        {
            get { return MethodBase.GetCurrentMethod().GetValue(_extras, 0.0); }
            set { MethodBase.GetCurrentMethod().Setvalue(_extras, value, Resources.PeaksParametersSettings_HoldUpTime); }
        }

        public string Detector
        {
            // CalcPlates treats an empty value or "–" as all integrable channels, and any other
            // value as the name of one channel.
            get { return MethodBase.GetCurrentMethod().GetValue(_extras, Resources.PeaksParametersSettings_DefaultChannel); }
            set { MethodBase.GetCurrentMethod().Setvalue(_extras, value, Resources.PeaksParametersSettings_Channel); }
        }

        public AsymmetryFormula Asymmetry
        {
            // The getter gives member 0 when no int is stored. Asymmetry below treats Basic
            // specially and handles every other member with one shared formula.
            get { return (AsymmetryFormula)MethodBase.GetCurrentMethod().GetValue(_extras, 0); }
            set { MethodBase.GetCurrentMethod().Setvalue(_extras, (int)value, Resources.Asymmetry); }            
        }
    }
}
