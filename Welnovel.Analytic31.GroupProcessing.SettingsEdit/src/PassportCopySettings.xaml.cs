/*
 * Code-behind for a view that exposes one bindable flag, IsCopyFromSample, and reports changes to
 * it through INotifyPropertyChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit
{
    /// <summary>
    /// Логика взаимодействия для PassportCopySettings.xaml
    /// </summary>
    public partial class PassportCopySettings : INotifyPropertyChanged
    {
        private bool _isCopyFromSample;

        public PassportCopySettings()
        {
            InitializeComponent();
            DataContextChanged += PassportCopySettings_DataContextChanged;
        }

        void PassportCopySettings_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var x = DataContext as GroupProcessSettingsPassportCopy;
        }

        public bool IsCopyFromSample
        {
            get { return _isCopyFromSample; }
            // Raises PropertyChanged on every set, even when the new value equals the old one.
            set { _isCopyFromSample = value; OnPropertyChanged("IsCopyFromSample"); }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is read into a local once, so a listener removed between the null test
            // and the call cannot cause a null invocation.
            var pc = PropertyChanged;
            if (pc != null) pc(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
