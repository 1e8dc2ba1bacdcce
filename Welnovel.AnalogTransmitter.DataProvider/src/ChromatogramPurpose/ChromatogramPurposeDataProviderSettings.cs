/*
 * Change-notifying settings for the purpose provider. They hold the project path and type, the
 * sampling place filter, the refresh mode, the source type and component, and the
 * ControlledPurpose that each received purpose is compared with. The provider listens to these
 * notifications and rebuilds its subscription on any change.
 */
using Welnovel.AnalogTransmitter.DataProvider.Chromatogram;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramPurpose
{
    public class ChromatogramPurposeDataProviderSettings : NotifyPropertyChanged
    {
        private string _component;
        private string _project;
        private string _projectType;
        /// <summary>
        /// Starts as the localized All entry, so a new settings object accepts chromatograms from
        /// any place.
        /// </summary>
        private string _samplingPlace = Properties.Resources.All;
        private SourceType _sourceType;
        private RefreshType _refreshType;

        public SourceType SourceType
        {
            get { return _sourceType; }
            set { SetProperty(ref _sourceType, value); }
        }

        public string Component
        {
            get { return _component; }
            set { SetProperty(ref _component, value); }
        }

        public string SamplingPlace
        {
            get { return _samplingPlace; }
            set
            {
                // A null value is ignored and the previous place is kept, so this property cannot
                // be set to null.
                if (value == null) return;
                SetProperty(ref _samplingPlace, value);
            }
        }

        public string Project
        {
            get { return _project; }
            set { SetProperty(ref _project, value); }
        }

        public string ProjectType
        {
            get { return _projectType; }
            set { SetProperty(ref _projectType, value); }
        }

        /// <summary>
        /// In the purpose provider, only SamplingPlaceMatching changes behavior: it turns on the
        /// sampling-place filter.
        /// </summary>
        public RefreshType RefreshType
        {
            get { return _refreshType; }
            set { SetProperty(ref _refreshType, value); }
        }

        /// <summary>
        /// Name used in ControlledPurpose change notifications, so that listeners can compare
        /// against this constant.
        /// </summary>
        public const string ControlledPurposePropertyName = "ControlledPurpose";
        private Welnovel.Chromatogram.Model.ChromatogramPurpose _controlledPurpose;

        public Welnovel.Chromatogram.Model.ChromatogramPurpose ControlledPurpose
        {
            get { return _controlledPurpose; }
            set { SetProperty(ref _controlledPurpose, value, ControlledPurposePropertyName); }
        }
    }

}
