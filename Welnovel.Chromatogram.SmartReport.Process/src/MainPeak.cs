/*
 * Bundles a peak with the channel and chromatogram it belongs to, and exposes the peak's ten
 * string values as separate properties, Strings0 through Strings9, so each can be addressed on its
 * own.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.SmartReport.Process
{
    public class MainPeak
    {
        public MainPeak(Peak peak, Channel channel, Model.Chromatogram chromatogram)
        {
            Peak = peak;
            Channel = channel;
            Chromatogram = chromatogram;
        }

        public Peak Peak { get; set; }

        public Channel Channel { get; set; }

        public Model.Chromatogram Chromatogram { get; set; }

        /// <summary>
        /// Each of these getters reads Peak.Strings afresh on every call, so both Peak and its
        /// Strings must be set before any of them is read; nothing is copied when the object is
        /// constructed.
        /// </summary>
        public string Strings0
        {
            get { return Peak.Strings.Value0; }
        }

        public string Strings1
        {
            get { return Peak.Strings.Value1; }
        }

        public string Strings2
        {
            get { return Peak.Strings.Value2; }
        }

        public string Strings3
        {
            get { return Peak.Strings.Value3; }
        }

        public string Strings4
        {
            get { return Peak.Strings.Value4; }
        }

        public string Strings5
        {
            get { return Peak.Strings.Value5; }
        }

        public string Strings6
        {
            get { return Peak.Strings.Value6; }
        }

        public string Strings7
        {
            get { return Peak.Strings.Value7; }
        }

        public string Strings8
        {
            get { return Peak.Strings.Value8; }
        }

        public string Strings9
        {
            get { return Peak.Strings.Value9; }
        }
    }
}
