/*
 * Holds the options the chromatogram provider reads to pick its output: project, sampling place,
 * component or group name, source, value type and refresh mode. The provider subscribes to
 * PropertyChanged here, so an edit that raises it makes the provider rebuild its results
 * subscription.
 */
namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    using System;
    using Welnovel.AnalogTransmitter.DataProvider.Helpers;
    using Welnovel.Converter.CommonTypes;
    using Welnovel.Panel.Common.Primitives;

    [Serializable]
    public class ChromatogramDataProviderSettings : NotifyPropertyChanged
    {
        private string _component;
        private string _project;
        private string _projectType;
        /// <summary>
        /// Defaults to the All marker, which matches every sampling place.
        /// </summary>
        private string _samplingPlace = Properties.Resources.All;
        private SourceType _sourceType;
        private RefreshType _refreshType;
        private ValueType _valueType;
        public static string ValueTypePropertyName = "ValueType";

        /// <summary>
        /// Component takes the first peak of the component named by Component; Group sums the peaks
        /// of every component whose Group equals Component.
        /// </summary>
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
                // Null is ignored and the previous value is kept, so the value never becomes null.
                if (value == null)
                    return;
                SetProperty(ref _samplingPlace, value);
            }
        }

        /// <summary>
        /// Opens the provider's results collection and loads the project searched for
        /// chromatograms.
        /// </summary>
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

        public RefreshType RefreshType
        {
            get { return _refreshType; }
            set { SetProperty(ref _refreshType, value); }
        }


        /// <summary>
        /// Concentration reads the peak concentration, and Formula0 to Formula9 read the matching
        /// FormulaResult value.
        /// </summary>
        public ValueType ValueType
        {
            get { return _valueType; }
            // Only this property passes an explicit name to SetProperty.
            set { SetProperty(ref _valueType, value, ValueTypePropertyName); }
        }
    }
}
