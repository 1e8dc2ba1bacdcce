/*
 * Change-notifying settings for the chromatogram property provider: the project path, its type,
 * the ValuePath of the property to read, and the ControlledValue that the read value is compared
 * with.
 */
using Welnovel.AnalogTransmitter.DataProvider.Helpers;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties
{
    public class ChromatogramPropertyDataProviderSettings : NotifyPropertyChanged
    {

        #region Public Properties

        private string _project;

        public string Project
        {
            get { return _project; }
            set { SetProperty(ref _project, value); }
        }

        private string _projectType;

        public string ProjectType
        {
            get { return _projectType; }
            set { SetProperty(ref _projectType, value); }
        }

        /// <summary>
        /// Path into the ChromatogramWrapper tree. The settings control sets it from the path of
        /// the property picked in its data panel.
        /// </summary>
        private string _valuePath;
        public string ValuePath
        {
            get { return _valuePath; }
            set { SetProperty(ref _valuePath, value); }
        }

        /// <summary>
        /// Name used in ControlledValue change notifications, so that listeners can compare against
        /// this constant.
        /// </summary>
        public const string ControlledValuePropertyName = "ControlledValue";
        private string _controlledValue;

        public string ControlledValue
        {
            get { return _controlledValue; }
            set { SetProperty(ref _controlledValue, value, ControlledValuePropertyName); }
        }

        #endregion
    }
}
