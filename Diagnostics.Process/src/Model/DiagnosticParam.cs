/*
 * Abstract base for one diagnostic check. It carries the error bit the check owns, the Min..Max
 * range, whether the check is active and whether an error rejects the chromatogram, all raising
 * change notifications. Subclasses implement Process, and the ones shown call RemoveError first
 * and SetError on a failure.
 */
using System.Xml.Serialization;
using Diagnostics.Process.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Diagnostics.Process.Model
{
    /// <summary>
    /// When working through the base type, XmlSerializer recognizes only the derived types listed
    /// in these attributes.
    /// </summary>
    [XmlInclude(typeof (SignalDiagnosticParam))]
    [XmlInclude(typeof (ComponentDiagnosticParam))]
    [XmlInclude(typeof (NoiseControlDiagnosticParam))]
    public abstract class DiagnosticParam : NotifyPropertyChanged
    {
        #region Constructors

        protected DiagnosticParam()
        {
        }

        #endregion

        #region Properties

        public abstract string Id { get; }
        public abstract string Name { get; }

        public const string IsErrorPropertyName = "IsError";
        private bool _isError;
        /// <summary>
        /// Excluded from XML, so a deserialized parameter starts with no error.
        /// </summary>
        [XmlIgnore]
        public bool IsError
        {
            get { return _isError; }
            set { SetProperty(ref _isError, value, IsErrorPropertyName); }
        }

        public const string BitPropertyName = "Bit";
        /// <summary>
        /// Defaults to Bit0, so parameters whose Bit is never changed all share that bit.
        /// </summary>
        private Bits _bit = Bits.Bit0;

        public const string MinPropertyName = "Min";
        private double _min;

        public const string MaxPropertyName = "Max";
        private double _max;

        public const string RejectChromatogramPropertyName = "RejectChromatogram";
        private bool _rejectChromatogram;

        public const string IsActivePropertyName = "IsActive";

        #endregion

        #region Methods

        public abstract void Process(PluginData pluginData);

        public void SetError()
        {
            IsError = true;
        }

        public void RemoveError()
        {
            IsError = false;
        }

        /// <summary>
        /// Active by default; Calculation skips Process for inactive parameters.
        /// </summary>
        private bool _isActive = true;
        public Bits Bit
        {
            get { return _bit; }
            set { SetProperty(ref _bit, value, BitPropertyName); }
        }
        public double Min
        {
            get { return _min; }
            set { SetProperty(ref _min, value, MinPropertyName); }
        }
        public double Max
        {
            get { return _max; }
            set { SetProperty(ref _max, value, MaxPropertyName); }
        }
        public bool RejectChromatogram
        {
            get { return _rejectChromatogram; }
            set { SetProperty(ref _rejectChromatogram, value, RejectChromatogramPropertyName); }
        }
        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value, IsActivePropertyName); }
        }

        #endregion
    }
}
