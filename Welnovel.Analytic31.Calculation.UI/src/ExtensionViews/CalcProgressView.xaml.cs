/*
 * Holds one flag, HideCaption, for a progress control. Setting the flag raises PropertyChanged, so
 * XAML bound to the control can show or hide its caption.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionViews
{
    /// <summary>
    /// Interaction logic for CalcProgressView.xaml
    /// </summary>
    public partial class CalcProgressView : UserControl, INotifyPropertyChanged
    {
        private bool _hideCaption;
        public CalcProgressView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Признак скрытия заголовка
        /// </summary>
        public bool HideCaption
        {
            get { return _hideCaption; }
            // Raises the notification on every set, even when the value is unchanged.
            set { _hideCaption = value; OnPropertyChanged("HideCaption"); }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames"),
            System.ComponentModel.Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler ev = PropertyChanged;
            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            if (ev != null) ev(this, new PropertyChangedEventArgs(propertyName));
        }


        #endregion
    }

}
