/*
 * Exposes the process options as typed properties, stored through the base Get and Set by string
 * key. Each key has a default value that is returned when nothing is stored.
 */
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;

namespace SimDistBlankCorrection
{
    public class SimDistBlankCorrectionSettings : BaseSettings
    {
        public const string ChromatogramGraph = "ChromatogramPlot";

        /// <summary>
        /// Empty by default. Run looks up the channel by this name and leaves the data untouched
        /// when the lookup returns null.
        /// </summary>
        public string BlankChannelName
        {
            get { return Get("BlankChannelName", string.Empty); }
            set { Set("BlankChannelName", value); }
        }

        public double ZeroPoint
        {
            get { return Get("ZeroPoint", 0.0); }
            set { Set("ZeroPoint", value); }
        }

        public double CorrectionPoint
        {
            get { return Get("CorrectionPoint", 0.0); }
            set { Set("CorrectionPoint", value); }
        }

        public double CorrectionBegin
        {
            get { return Get("CorrectionBegin", 0.0); }
            set { Set("CorrectionBegin", value); }
        }


        public double CorrectionEnd
        {
            get { return Get("CorrectionEnd", 0.0); }
            set { Set("CorrectionEnd", value); }
        }

        /// <summary>
        /// The default of 0 is not NaN, so Run proceeds with it. Math.Pow(0, 0) is 1, but any
        /// positive power gives 0, which zeroes every sample after CorrectionBegin.
        /// </summary>
        public double CorrectionFactor
        {
            get { return Get("CorrectionFactor", 0.0); }
            set { Set("CorrectionFactor", value); }
        }

        public SimDistBlankCorrectionSettings(string id, PluginData data, Extras settings) :
            base(id, data, settings)
        {
        }
    }
}
