/*
 * Holds what a special-calculation provider reads: the report FilePath, the ValuePath "data;
 * table; param" of the value, and an optional filter. The filter is a path, its expected text and
 * an on/off switch. FilePath defaults to report.xml in Welnovel\Analytic31\SpecialCalcs under the
 * machine-wide common application-data folder. Each setter raises change notification, which the
 * manager and provider react to. These public properties are what the provider's XML Settings
 * string carries.
 */
using System;
using System.IO;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.SpecialCalc
{
    public class SpecialCalcModBusProviderSettings : NotifyPropertyChanged
    {
        /// <summary>
        /// Static, so it is computed before any instance field initializer uses it in the default
        /// file path.
        /// </summary>
        private static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private string _filePath = Path.Combine(AppData, WelnovelFolder, AnalyticFolder, SpecialCalcFolder, ReportFileName);
        private string _valuePath;
        private string _filterValuePath;
        private string _filterValue;
        private bool _isFilterEnabled;

        private const string WelnovelFolder = "Welnovel";
        private const string SpecialCalcFolder = "SpecialCalcs";
        private const string AnalyticFolder = "Analytic31";
        private const string ReportFileName = "report.xml";

        public string ValuePath
        {
            get
            {
                return _valuePath;
            }
            set
            {
                SetProperty(ref _valuePath, value);
            }
        }

        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                SetProperty(ref _filePath, value);
            }
        }

        /// <summary>
        /// The manager and provider compare change names with the literal "FilePath", so this
        /// constant must match the property name.
        /// </summary>
        public const string FilePathPropertyName = "FilePath";

        public string FilterValuePath
        {
            get
            {
                return _filterValuePath;
            }
            set
            {
                SetProperty(ref _filterValuePath, value);
            }
        }

        public string FilterValue
        {
            get
            {
                return _filterValue;
            }
            set
            {
                SetProperty(ref _filterValue, value);
            }
        }

        /// <summary>
        /// Enables the filter only together with a non-empty FilterValuePath.
        /// </summary>
        public bool IsFilterEnabled
        {
            get
            {
                return _isFilterEnabled;
            }
            set
            {
                SetProperty(ref _isFilterEnabled, value);
            }
        }


    }
}
