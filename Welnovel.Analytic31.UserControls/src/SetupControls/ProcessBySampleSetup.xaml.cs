/*
 * Editing panel for the parameters of processing by sample. It exposes Params and TypeCombine as
 * notifying properties and has a button that restores defaults for the current TypeCombine.
 */
using System.ComponentModel;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Interaction logic for ProcessBySampleSetup.xaml
    /// </summary>
    public partial class ProcessBySampleSetup : INotifyPropertyChanged, IAnalytic31ScrollableControl, IAnalytic31ViewControl
    {
        public ProcessBySampleSetup()
        {
            InitializeComponent();
        }

        private ProcessBySampleParams _params;
        public ProcessBySampleParams Params
        {
            get { return _params; }
            set
            {
                _params = value;
                OnPropertyChanged(@"Params");
            }
        }

        private TypeCombine _typeCombine;
        public TypeCombine TypeCombine
        {
            get { return _typeCombine; }
            set
            {
                _typeCombine = value;
                OnPropertyChanged(@"TypeCombine");
            }
        }

        /// <summary>
        /// Creates defaults for the current TypeCombine and hands them, together with the existing
        /// Params object, to Utils.Copy. Params is not reassigned, so no Params change notification
        /// is raised.
        /// </summary>
        private void BtnByDefaultClick(object sender, RoutedEventArgs e)
        {
            Utils.Copy(Logic.CreateDefault(_typeCombine), Params);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
