/*
 * A WPF control for editing MDL settings. Whenever its DataContext changes, it stores that context
 * as Settings. If the context is an MDLSettings, it also binds the chromatogram selector to the
 * first group of that selection. Settings and View raise PropertyChanged so that XAML bindings
 * refresh.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.MDL.SettingsEdit
{
    /// <summary>
    /// Interaction logic for MDLSettingsEditControl.xaml
    /// </summary>
    public partial class MDLSettingsEditControl : UserControl, INotifyPropertyChanged
    {
        private MDLSettings _settings;

        public MDLSettingsEditControl()
        {
            InitializeComponent();
            // The handler is attached after InitializeComponent, so any DataContext set while the
            // XAML loads does not reach it; only later assignments do.
            DataContextChanged += MDLSettingsEditControlDataContextChanged;
        }

        void MDLSettingsEditControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var settings = DataContext as MDLSettings;
            // A context that is not MDLSettings sets Settings to null, and the method then returns
            // without rebinding the selector.
            Settings = settings;
            if (settings == null) return;
            // Casts the settings to SelectionInfo and reads GroupsInfo[0], which requires at least
            // one group.
            Source.BindChromatograms(((SelectionInfo)settings).GroupsInfo[0], "Chromatograms", "Project");
        }

        public MDLSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        private IAnalytic31View _view;
        public IAnalytic31View View
        {
            get { return _view; }
            set
            {
                _view = value;
                OnPropertyChanged("View");
            }
        }

        public void RegisterIn(UniversalStorage storage)
        {
        }

        public event Action<bool> DataValidChanged;


        #region Source
        private ISelectorChromatogram _source;
        public ISelectorChromatogram Source
        {
            // The selector is built on the first read and the same instance is returned
            // afterwards.
            get { return _source ?? (_source = BuilderSelectorChromatogram.CreateSelectorChromatogram()); }
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate locally means an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
