/*
 * Exposes the drift compensation options as typed properties stored in the process extras. Each
 * getter calls PropertyHelper.GetValue, keyed by the calling accessor through
 * MethodBase.GetCurrentMethod, with a label, a group and a default. Each setter stores through
 * PropertyHelper.SetValue and raises PropertyChanged. The process extras are assigned before the
 * constructor reads Channels.
 */
namespace Welnovel.Chromatogram.DriftCompensation.Process
{
    using System.ComponentModel;
    using System.Linq;
    using Welnovel.Chromatogram.DriftCompensation.Process.Helpers;
    using Welnovel.Chromatogram.DriftCompensation.Process.Properties;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;

    public class DriftCompensationSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Group passed by most properties; Channels passes its own.
        /// </summary>
        private const string Group = "DriftCompensation";

        readonly Extras _processExtras;
        readonly Extras _chromatogramExtras;

        /// <summary>
        /// DriftCompensationCalculation.Run splits on the same literal, so both must change
        /// together.
        /// </summary>
        public const string ChannelsSplitter = "; ";

        public DriftCompensationSettings(Extras processExtras, Chromatogram chromatogram)
        {
            this._processExtras = processExtras;
            this._chromatogramExtras = chromatogram.Extras;

            // An empty stored list is replaced by every integrable channel name, written back
            // through the Channels setter.
            if (string.IsNullOrEmpty(Channels))
            {
                Channels = string.Join(ChannelsSplitter, chromatogram.Channels.Where(ch => ch.IsIntegrable).Select(channel => channel.Name));
            }
        }

        public DriftCompensationType CompensationType
        {
            get
            {
                // The default, BaselineChromatogram, subtracts a stored baseline file.
                return PropertyHelper.GetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), Resources.CompensationType, Group, DriftCompensationType.BaselineChromatogram);
            }

            set
            {
                PropertyHelper.SetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(CompensationType));
            }
        }

        public double FilterFrequency
        {
            get
            {
                // Cutoff for FrequencyFilter, in the same units as the channel's sample frequency.
                // The default is 0.5, and zero or below turns the smoothing off.
                return PropertyHelper.GetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), Resources.FilterFrequency, Group, 0.5);
            }

            set
            {
                PropertyHelper.SetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(FilterFrequency));
            }
        }

        public bool LoadLastBaseline
        {
            get
            {
                // When true, which is the default, Run replaces BaseLineChromatogram with the
                // newest baseline from BaseLineHelper before subtracting.
                return PropertyHelper.GetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), Resources.LoadLastBaseline, Group, true);
            }

            set
            {
                PropertyHelper.SetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(LoadLastBaseline));
            }
        }

        public string BaseLineChromatogram
        {
            get
            {
                // Path of the baseline package file read by SubtractBaseLine; a path that does not
                // exist only logs an error.
                return PropertyHelper.GetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), Resources.BaseLineChromatogram, Group, string.Empty);
            }

            set
            {
                PropertyHelper.SetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(BaseLineChromatogram));
            }
        }

        public string Channels
        {
            get
            {
                // Channel names separated by ChannelsSplitter; only integrable channels whose
                // names match exactly are compensated.
                return PropertyHelper.GetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), "Channels", "Channels", string.Empty);
            }

            set
            {
                PropertyHelper.SetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(Channels));
            }
        }

        public DriftCompensationMethod CompensationMethod
        {
            get
            {
                // The stored default 0 is cast to the enum. The method chooses the filter in
                // PrepareChannel, the baseline treatment in SubtractBaseLine and the subtraction
                // rule in Subtract.
                return (DriftCompensationMethod)PropertyHelper.GetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), "Compensation method", Group, 0);
            }

            set
            {
                PropertyHelper.SetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(CompensationMethod));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public double ZeroPoint
        {
            get
            {
                // Time at which SimDist starts its five-sample reference average; defaults to 0.0
                // and is passed with an empty label.
                return PropertyHelper.GetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), "", Group, 0.0);
            }

            set
            {
                PropertyHelper.SetValue(_processExtras, System.Reflection.MethodBase.GetCurrentMethod(), value);
                PropertyChanged.Raise(this, nameof(ZeroPoint));
            }
        }
    }
}
