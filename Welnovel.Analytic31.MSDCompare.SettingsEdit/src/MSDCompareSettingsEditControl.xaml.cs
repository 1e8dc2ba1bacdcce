/*
 * Edits an MSDCompareSettings object supplied as DataContext: each DataContext change stores that
 * object in Settings, which raises PropertyChanged, and for a non-null object gives the rulesEdit
 * child a new RulesViewModel over its Rules. Setting View also hands the view to the selector
 * child.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using System.ComponentModel;
using Welnovel.Analytic31.Calculation;
using Welnovel.A4MSD.ChannelBuilder.UI.Classes;

namespace Welnovel.Analytic31.MSDCompare.SettingsEdit
{
    /// <summary>
    /// Interaction logic for MSDCompareSettingsEditControl.xaml
    /// </summary>
    public partial class MSDCompareSettingsEditControl : UserControl, INotifyPropertyChanged
    {
        private MSDCompareSettings _settings;
        private IAnalytic31View _view;

        public MSDCompareSettingsEditControl()
        {
            InitializeComponent();
            DataContextChanged+=MSDCompareSettingsEditControlDataContextChanged;
        }

        private void MSDCompareSettingsEditControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var dc = DataContext as MSDCompareSettings;
            // Settings is assigned before the null check, so a null DataContext or one of another
            // type clears it.
            Settings = dc;
            if (dc == null) return;
            // On a null DataContext the early return leaves rulesEdit with its previous view
            // model.
            rulesEdit.RulesViewModel = new RulesViewModel(dc.Rules, true, false, false);
        }

        public MSDCompareSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        public IAnalytic31View View
        {
            get { return _view; }
            set { _view = value; selector.View = value; }
        }

        public void RegisterIn(UniversalStorage storage)
        {
        }

        public event Action<bool> DataValidChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the call on the same delegate.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
