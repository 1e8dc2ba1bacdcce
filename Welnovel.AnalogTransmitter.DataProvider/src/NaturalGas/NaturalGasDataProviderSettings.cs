/*
 * Stores the gas provider's settings: the value cell path, an optional filter cell path with its
 * expected text, and the filter switch, each reporting changes through SetProperty. FilePath is
 * not kept here but reads and writes GasManager's shared file, so every instance shows the same
 * file. GasFile changes reported by GasManager are raised again as FilePath changes so bound views
 * refresh.
 */
using System;
using System.Xml.Serialization;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;

namespace Welnovel.AnalogTransmitter.DataProvider.NaturalGas
{
    [Serializable]
    public class NaturalGasDataProviderSettings : NotifyPropertyChanged
    {
        // --- Fields ---

        private string _valuePath;
        private string _filterValuePath;
        private string _filterValue;
        private bool _isFilterEnabled;

        // --- Ctor ---

        public NaturalGasDataProviderSettings()
        {
            // Every instance subscribes, including those XmlSerializer creates through this
            // constructor when settings are read.
            GasManager.Instance.PropertyChanged += GasManagerPropertyChanged;
        }

        ~NaturalGasDataProviderSettings()
        {
            GasManager.Instance.PropertyChanged -= GasManagerPropertyChanged;
        }

        private void GasManagerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other GasManager properties do not affect these settings.
            if (e.PropertyName != "GasFile") return;
            RaisePropertyChanged("FilePath");
        }

        // --- Public properties ---

        public string ValuePath
        {
            get { return _valuePath; }
            set { SetProperty(ref _valuePath, value, "ValuePath"); }
        }

        /// <summary>
        /// As a public read-write property it is written by XmlSerializer, so deserializing
        /// settings also assigns the shared gas file.
        /// </summary>
        public string FilePath
        {
            get { return GasManager.Instance.GasFile; }
            set 
            { 
                // The file is shared through GasManager, so this changes it for every gas
                // provider.
                GasManager.Instance.GasFile = value;
                RaisePropertyChanged("FilePath");
            }
        }

        public string FilterValuePath
        {
            get { return _filterValuePath; }
            set { SetProperty(ref _filterValuePath, value, "FilterValuePath"); }
        }

        public string FilterValue
        {
            get { return _filterValue; }
            set { SetProperty(ref _filterValue, value, "FilterValue"); }
        }

        public bool IsFilterEnabled
        {
            get { return _isFilterEnabled; }
            set { SetProperty(ref _isFilterEnabled, value, "IsFilterEnabled"); }
        }
    }
}
