/*
 * Segment view models expose emission current and gain as either a stored custom value or a
 * default computed on each read. The default comes from a delegate. For SegmentViewModel, the
 * delegate asks the config for this segment's defaults under the current ionisation type of the
 * scan settings, so a change there is picked up on the next read. Each segment owns a
 * ScansViewModel, and a change of its SettingsIndex re-notifies both values so bindings read the
 * defaults again.
 */
using System;
using System.ComponentModel;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.UI.Classes.ViewModel.Modes
{
    public class BaseSegmentViewModel<T>: BaseViewModel where T: BaseSegment
    {
        protected readonly T _;
        protected readonly MSConfig _config;
        /// <summary>
        /// Called on every read of a non-custom value rather than cached.
        /// </summary>
        protected Func<ConverterResult> _defValues;
        public const string EmissionCurrentStr = "EmissionCurrent";
        public const string GainStr = "Gain";

        public BaseSegmentViewModel(T segment, MSConfig config, Func<ConverterResult> defValues)
        {
            _ = segment;
            _config = config;
            _defValues = defValues;
        }

        public bool IsCatodeOn
        {
            get
            {
                return _.IsCatodeOn;
            }
            set
            {
                _.IsCatodeOn = value;
                OnPropertyChanged("IsCatodeOn");
            }
        }

        /// <summary>
        /// Lets callers refresh both values when the defaults may have shifted but the custom flags
        /// did not change.
        /// </summary>
        public void CallDefValuesChanged()
        {
            OnPropertyChanged(EmissionCurrentStr, GainStr);
        }

        public double EmissionCurrent
        {
            get
            {
                return _.IsCustomEmissionCurrent ? _.EmissionCurrent : _defValues().DefEmmissionCurrent;
            }
            set
            {
                // Input is stored only while the custom flag is set. Otherwise the stored value
                // stays, and the notification makes the binding read the default again.
                _.EmissionCurrent = _.IsCustomEmissionCurrent ? value : _.EmissionCurrent;
                OnPropertyChanged(EmissionCurrentStr);
            }
        }

        public bool IsCustomEmissionCurrent
        {
            get
            {
                return _.IsCustomEmissionCurrent;
            }
            set
            {
                _.IsCustomEmissionCurrent = value;
                // Toggling the flag switches which source the getter uses, so the value is
                // notified too.
                OnPropertyChanged("IsCustomEmissionCurrent", EmissionCurrentStr);
            }
        }

        public double Gain
        {
            get
            {
                return _.IsCustomGain ? _.Gain : _defValues().DefGain;
            }
            set
            {
                _.Gain = _.IsCustomGain ? value : _.Gain;
                OnPropertyChanged(GainStr);
            }
        }

        public bool IsCustomGain
        {
            get
            {
                return _.IsCustomGain;
            }
            set
            {
                _.IsCustomGain = value;
                OnPropertyChanged("IsCustomGain", GainStr);
            }
        }
    }

    public class SegmentViewModel: BaseSegmentViewModel<Segment>
    {
        public const string BeginTimeStr = "BeginTime";

        public Segment Segment
        {
            get
            {
                return _;
            }
        }

        /// <summary>
        /// The lambda captures the segment and the scan settings, so the ionisation type is read at
        /// each default lookup. The owner's handler is subscribed before any notification can fire.
        /// </summary>
        public SegmentViewModel(Segment segment, MSConfig config, IScanSettings gs, PropertyChangedEventHandler propChanged): base(segment, config, () => config.GetDefValues(segment, gs.IonizationType))
        {
            this.PropertyChanged += propChanged;
            ScansView = new ScansViewModel(segment, _config, gs);
            ScansView.PropertyChanged += ScansViewPropertyChanged;
        }

        private void ScansViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only SettingsIndex changes trigger the refresh.
            if (e.PropertyName == "SettingsIndex")
                CallDefValuesChanged();
        }

        public double BeginTime
        {
            get
            {
                return _.BeginTime;
            }
            set
            {
                _.BeginTime = value;
                OnPropertyChanged(BeginTimeStr);
            }
        }

        public ScansViewModel ScansView { get; private set; }

        /// <summary>
        /// Checking is delegated to the segment's scans.
        /// </summary>
        public void CheckAll()
        {
            ScansView.CheckAll();
        }
    }
}
