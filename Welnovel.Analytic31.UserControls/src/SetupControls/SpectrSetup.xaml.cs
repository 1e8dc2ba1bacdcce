/*
 * Setup panel that holds a SpectrSettings object and an IsSynchro flag. Only IsSynchro raises
 * PropertyChanged, so bindings see changes to the flag but not a new Settings object.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses.UI;
using System.ComponentModel;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Логика взаимодействия для SpectrSetup.xaml
    /// </summary>
    public partial class SpectrSetup : UserControl, INotifyPropertyChanged
    {
        private bool _isSynchro;

        public SpectrSetup()
        {
            InitializeComponent();
        }

        public SpectrSettings Settings
        {
            get;
            set;
        }

        public bool IsSynchro
        {
            get
            {
                return _isSynchro;
            }
            set
            {
                _isSynchro = value;
                // Raised on every assignment, even when the value does not change.
                OnPropertyChanged("IsSynchro");
            }
        }

		/// <summary>
		/// Starts with an empty delegate, so OnPropertyChanged can raise the event without a null
		/// check when nothing has subscribed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged = delegate { };

		[System.ComponentModel.Localizable(false)]
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
    }
}
