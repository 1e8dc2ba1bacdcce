/*
 * Holds four string settings: project, value path, sampling place and controlled value. Each
 * setter passes its backing field and a property name to the base class's SetProperty. Three of
 * the names are public constants; the sampling-place name is written inline.
 */
using Welnovel.AnalogTransmitter.DataProvider.Helpers;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties
{
    public class ChromatogramPropertyDataProviderSettings:NotifyPropertyChanged
    {
        public const string ProjectPropertyName = "Project";
        private string _project;
        public const string ValuePathPropertyName = "ValuePath";
        private string _valuePath;
        private string _samplingPlace;
        public const string ControlledValuePropertyName = "ControlledValue";
        private string _controlledValue;
        public string Project
        {
            get { return _project; }
            set { SetProperty(ref _project, value, ProjectPropertyName); }
        }

        public string ValuePath
        {
            get { return _valuePath; }
            set { SetProperty(ref _valuePath, value, ValuePathPropertyName); }
        }

        public string SamplingPlace
        {
            get
            {
                return _samplingPlace;
            }
            set
            {
                // A null assignment is dropped, so once this value is set it cannot be put back to
                // null. An empty string still goes through.
                if(value == null)return;
                SetProperty(ref _samplingPlace, value, "SamplingPlace");
            }
        }

        public string ControlledValue
        {
            get { return _controlledValue; }
            set { SetProperty(ref _controlledValue, value, ControlledValuePropertyName); }
        }

    }
}
