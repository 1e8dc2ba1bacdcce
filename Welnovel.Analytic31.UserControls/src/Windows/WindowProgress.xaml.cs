/*
 * Progress dialog whose title, subtitle, progress value and cancel action are bindable properties
 * that each raise PropertyChanged when set. The caller updates them while work runs. The button
 * runs the caller's cancel action, if any, and then closes the window.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Welnovel.Analytic31.UserControls.Windows
{
    /// <summary>
    /// Логика взаимодействия для WindowProgress.xaml
    /// </summary>
    public partial class WindowProgress : INotifyPropertyChanged
    {
        public WindowProgress()
        {
            InitializeComponent();
        }

        private string _progressTitle;
        public string ProgressTitle
        {
            get { return _progressTitle; }
            set
            {
                _progressTitle = value;
                OnPropertyChanged("ProgressTitle");
            }
        }

        private string _progressSubTitle;
        public string ProgressSubTitle
        {
            get { return _progressSubTitle; }
            set
            {
                _progressSubTitle = value;
                OnPropertyChanged("ProgressSubTitle");
            }
        }

        private double _progress;
        public double Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Supplied by the caller; left null, the button only closes the window.
        /// </summary>
        private Action _cancel;
        public Action Cancel
        {
            get { return _cancel; }
            set
            {
                _cancel = value;
                OnPropertyChanged("Cancel");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Copied to a local so the null check and the call use the same delegate.
            var cancel = Cancel;
            if (cancel != null) cancel();
            
            
            // Closes after the cancel action returns, whether or not one was set.
            Close();
        }
    }
}
