/*
 * Holds plain data types for calibration control: a peak paired with the channel and chromatogram
 * it came from, and the control parameters that the calibration settings deserialize from XML,
 * made of a control type and a list of named peaks, each with a value, RSD and R².
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class CalibrationPeak
    {
        public Peak Peak { get; set; }
        public Channel Channel { get; set; }
        public Welnovel.Chromatogram.Model.Chromatogram Chromatogram{ get; set; }

        public CalibrationPeak(Peak peak, Channel channel, Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            Peak = peak;
            Channel = channel;
            Chromatogram = chromatogram;
        }
    }
    public class CalibrationControlParams
    {
        public CalibrationControlType ControlType { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<CalibrationControlPeak> CalibrationControlPeaks { get; set; }


        /// <summary>
        /// The list starts empty rather than null, so a parameter set with no peaks gives a count
        /// of zero.
        /// </summary>
        public CalibrationControlParams()
        {
            CalibrationControlPeaks = new System.Collections.ObjectModel.ObservableCollection<CalibrationControlPeak>();
        }
    }

    public class CalibrationControlPeak
    {
        public string Name { get; set; }
        public double Value { get; set; }
        public double Rsd { get; set; }
        public double R2 { get; set; }

    }
}
