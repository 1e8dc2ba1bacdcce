/*
 * Holds what a natural-gas provider reads: the report FilePath, the ValuePath "table; row; column"
 * of the value, and an optional filter. The filter is made of a second path, its expected text and
 * an on/off switch. Every setter goes through SetProperty, whose change notification makes the
 * provider fetch its manager again and recompute.
 */
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.NaturalGas
{
    public class NaturalGasModBusProviderSettings : NotifyPropertyChanged
    {
        public const string FilePathPropertyName = "FilePath";
        private string _filePath;

        /// <summary>
        /// The provider compares PropertyChanged names with the literal "ValuePath", so this
        /// constant and the property name must stay equal.
        /// </summary>
        public const string ValuePathPropertyName = "ValuePath";
        private string _valuePath;

        /// <summary>
        /// A null FilePath makes GasManagerFactory return no manager.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                SetProperty(ref _filePath, value);
            }
        }

        public string ValuePath
        {
            get { return _valuePath; }
            set
            {
                SetProperty(ref _valuePath, value);
            }
        }

        private string _filterValuePath;
        private string _filterValue;
        private bool _isFilterEnabled;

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


        public NaturalGasModBusProviderSettings() { }


    }
}
