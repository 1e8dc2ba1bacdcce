/*
 * One row of a calibration table: an assigned value paired with its measured value, plus the
 * display format for both. Each setter stores its value through the inherited SetProperty helper.
 */
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.CalibrCoeff
{
    internal class CalibrCoefItem : NotifyPropertyChanged
    {
        private double _assigned;
        private double _measured;
        /// <summary>
        /// CalibrCoeffs copies param.Info.Format into every row, so all rows of one table share the
        /// same format.
        /// </summary>
        private string _format;

        public double Assigned
        {
            get { return _assigned; }
            set { SetProperty(ref _assigned, value); }
        }

        public double Measured
        {
            get { return _measured; }
            set { SetProperty(ref _measured, value); }
        }

        public string Format
        {
            get { return _format; }
            set { SetProperty(ref _format, value); }
        }
    }
}
