/*
 * WPF control exposing a GasAccountingSettings object and three constant delta-symbol labels as
 * properties; assigning Settings raises PropertyChanged so bound views refresh.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.GasAccounting.Process.UI
{
    /// <summary>
    /// Логика взаимодействия для ProcessUI.xaml
    /// </summary>
    public partial class ProcessUI: UserControl, INotifyPropertyChanged
    {
        public ProcessUI()
        {
            InitializeComponent();
        }

        private GasAccountingSettings _settings;
        public event PropertyChangedEventHandler PropertyChanged;

        public GasAccountingSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                // Raised after the field is set, so listeners that read Settings get the new
                // value; Raise comes from Model.Helpers.
                PropertyChanged.Raise(this, "Settings");
            }
        }

        /// <summary>
        /// Returns a fixed string, so this label never changes and raises no change notification.
        /// </summary>
        public string DeltaVg
        {
            get { return "ΔVг"; }
        }

        public string DeltaVm
        {
            get { return "ΔVм"; }
        }

        public string DeltaYi
        {
            get { return "ΔYi"; }
        }
    }
}
