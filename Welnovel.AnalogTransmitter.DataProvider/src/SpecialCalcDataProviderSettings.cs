/*
 * Settings for the special calc provider: the report file location, the parameter path to read,
 * and filter fields. Each setter goes through SetProperty for change notification. FilePath passes
 * an explicit name that SpecialCalcManager checks to decide when to reload.
 */
using System;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;
using System.IO;


namespace Welnovel.AnalogTransmitter.DataProvider
{
    public class SpecialCalcDataProviderSettings : NotifyPropertyChanged
    {
        const string WelnovelFolder = "Welnovel";
        const string SpecialCalcFolder = "SpecialCalcs";
        const string AnalyticFolder = "Analytic31";
        const string ReportFileName = "Report.xml";
        /// <summary>
        /// Resolved once per process, from the current user's roaming application data folder.
        /// </summary>
        static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        string _valuePath;
        string _filterValuePath;
        string _filterValue;
        bool _isFilterEnabled;

        public const string FilePathPropertyName = "FilePath";
        /// <summary>
        /// The default is &lt;AppData&gt;\Welnovel\Analytic31\SpecialCalcs\Report.xml. The folders
        /// are combined in a different order from the declared constants.
        /// </summary>
        string _filePath = Path.Combine(AppData, WelnovelFolder, AnalyticFolder, SpecialCalcFolder, ReportFileName);

        #region Public properties

        public SpecialCalcDataProviderSettings()
        {
        }

        public string ValuePath
        {
            get { return _valuePath; }
            set { SetProperty(ref _valuePath, value); }
        }

        public string FilePath
        {
            get { return _filePath; }
            // SpecialCalcManager compares the event's property name to FilePathPropertyName, so
            // this name and the constant must stay equal for reloads to happen.
            set { SetProperty(ref _filePath, value, FilePathPropertyName); }
        }

        public string FilterValuePath
        {
            get { return _filterValuePath; }
            set { SetProperty(ref _filterValuePath, value); }
        }

        public string FilterValue
        {
            get { return _filterValue; }
            set { SetProperty(ref _filterValue, value); }
        }

        public bool IsFilterEnabled
        {
            get { return _isFilterEnabled; }
            set { SetProperty(ref _isFilterEnabled, value); }
        }


        #endregion

    }
}
