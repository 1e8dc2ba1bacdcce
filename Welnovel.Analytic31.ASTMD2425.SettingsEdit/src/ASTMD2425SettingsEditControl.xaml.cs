/*
 * An edit control for ASTM D2425 settings that takes its settings object from DataContext and
 * binds two chromatogram selectors to the first two groups of those settings. On each DataContext
 * change the handler stores the context in Settings and, if it is an ASTMD2425Settings, binds
 * ASource to GroupsInfo[0] and BSource to GroupsInfo[1]. The selectors are built lazily on first
 * read, so they exist by the time binding runs. Settings and View raise PropertyChanged through
 * OnPropertyChanged so bindings that watch them are updated.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.ASTMD2425.SettingsEdit
{
    /// <summary>
    /// Interaction logic for ASTMD2425SettingsEditControl.xaml
    /// </summary>
    public partial class ASTMD2425SettingsEditControl: INotifyPropertyChanged
    {
        public ASTMD2425SettingsEditControl()
        {
            InitializeComponent();

            // Binding runs on every DataContext change, not once at construction, so assigning a
            // new settings object rebinds both selectors.
            DataContextChanged += ASTMD2425SettingsEditControlDataContextChanged;
        }

        void ASTMD2425SettingsEditControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext of another type gives null here; Settings is still set to that null
            // before the early return, so the control does not keep the previous settings object.
            var dataContext = DataContext as ASTMD2425Settings;

            Settings = dataContext;

                if (dataContext == null)
                    return;

               
            // GroupsInfo must hold at least two entries: index 0 feeds selector A and index 1
            // feeds selector B, each with the same two string arguments.
            ASource.BindChromatograms(dataContext.GroupsInfo[0],"Chromatograms","Project");
            BSource.BindChromatograms(dataContext.GroupsInfo[1],"Chromatograms","Project");
              
             }

     
        #region Calculation settings

        private ASTMD2425Settings _settings;

        public ASTMD2425Settings Settings

        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;

                OnPropertyChanged("Settings");
            }
        }

        #endregion

        #region View

        private IAnalytic31View _view;
        
        public IAnalytic31View View

        {
            get
            {
                return _view;
            }
            set
            {
                _view = value;

                OnPropertyChanged("View");
            }
        }

        #endregion
        public void RegisterIn(UniversalStorage storage)
        {
        }

        public event Action<bool> DataValidChanged;
       
        #region Chromatogram and spectrum sources

        #region Chromatogram sources

        private ISelectorChromatogram _aSource;

        public ISelectorChromatogram ASource
        {
            get
            {
                // Created on the first read and reused afterwards, so the handler's binding and
                // anything else that reads ASource work on the same instance.
                return _aSource ?? (_aSource = BuilderSelectorChromatogram.CreateSelectorChromatogram());
            }
        }

        private ISelectorChromatogram _bSource;

        public ISelectorChromatogram BSource
        {
            get
            {
                return _bSource ?? (_bSource = BuilderSelectorChromatogram.CreateSelectorChromatogram());
            }
        }

        #endregion // Chromatogram sources

        #endregion
        #region INotyfyPropertyChanged parts

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
