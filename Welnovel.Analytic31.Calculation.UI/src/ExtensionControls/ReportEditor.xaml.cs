/*
 * Builds the smart-report editor for a calculation and exposes it through SmartReport for binding.
 * Setup asks ProcessUi for the report control and stores its settings. When an addition control is
 * given, Setup places it in a named tab at the front of the report's tab control, after removing
 * tabs tagged with other names. PropertyChanged notifications let the view update when the setup
 * changes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.SmartReport.Process.UI;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.Calculation.Classes;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionControls
{
    /// <summary>
    /// Логика взаимодействия для ReportEditor.xaml
    /// </summary>
    public partial class ReportEditor : INotifyPropertyChanged
    {
        private object _smartReport;
        private bool _showExecuteReportCheckBox;
        private Extras _reportSettings;
        
        private readonly ProcessUi _smartReportUi = new ProcessUi();
        /// <summary>
        /// Passed to every GetUserControl3 call made by this editor.
        /// </summary>
        private readonly Extras _extras = new Extras(); 
        
        public ReportEditor()
        {
            InitializeComponent();
        }

        public object SmartReport
        {
            get { return _smartReport; }
            set
            {
                _smartReport = value;
                OnPropertyChanged("SmartReport");
            }
        }

        public bool ShowExecuteReportCheckBox
        {
            get { return _showExecuteReportCheckBox; }
            set
            {
                _showExecuteReportCheckBox = value; 
                OnPropertyChanged("ShowExecuteReportCheckBox");
            }
        }

        public Extras ReportSettings
        {
            get { return _reportSettings; }
            set
            {
                _reportSettings = value;
                OnPropertyChanged("ReportSettings");
            }
        }

        /// <summary>
        /// reportSettings and its Settings must be non-null, since both are dereferenced without
        /// checks.
        /// </summary>
        public void Setup(bool forPlaner, ReportSettings reportSettings)
        {
            ShowExecuteReportCheckBox = forPlaner;
            // Adjusts the execute-report option before the settings are published and handed to
            // the report control.
            reportSettings.Settings.SetExecuteReportIfNoExists(forPlaner);
            ReportSettings = reportSettings.Settings;

            var userControl = ((Ui)_smartReportUi.GetUserControl3(reportSettings.PluginData,
                reportSettings.Settings, _extras));

            if (reportSettings.AdditionControl != null)
            {
                var view = userControl.TabControl;
                // Also removes earlier tagged tabs with other names, so at most one tab from this
                // method stays per name.
                if (CheckNeedAdd(view, reportSettings.Name, true))
                {
                    var tabItem = new TabItem
                    {
                        Header = reportSettings.Name,
                        Content = new SmartReportOverride
                        {
                            Settings = userControl.ReportSettingsManager.Settings,
                            ContentToShow = reportSettings.AdditionControl,
                            ForPlanner = forPlaner
                        },
                        Style = GuiUtils.TryFindResource("TabItemNavigatorStyle") as Style,
                        Tag = reportSettings.Name
                    };
                    view.Items.Insert(0, tabItem);
                }
                // Runs even when the tab already exists, so the inserted or existing front tab is
                // shown first.
                view.SelectedIndex = 0;
            }
            // Assigned last, so bindings see the control only after its tabs are arranged.
            SmartReport = userControl;
        }

        /// <summary>
        /// Returns false when a tab tagged with tabName already exists. Tabs tagged with other
        /// values are collected, and removed when delete is true; untagged tabs are left alone. For
        /// example, tags [A, B] with tabName A return false, and B is removed.
        /// </summary>
        private bool CheckNeedAdd(TabControl tab, string tabName, bool delete)
        {
            var result = true;
            var itemsForDel = new List<TabItem>();

            foreach (var item in tab.Items)
            {
                var tabItem = item as TabItem;
                if (tabItem != null && tabItem.Tag != null)
                {
                    if (tabItem.Tag.Equals(tabName))
                    {
                        result = false;
                    }
                    else
                    {
                        itemsForDel.Add(tabItem);
                    }
                }
            }

            if (delete)
            {
                foreach (var tabItem in itemsForDel)
                    tab.Items.Remove(tabItem);
            }
            return result;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ReportSettings
    {
        public PluginData PluginData { get; set; }
        public Extras Settings { get; set; }
        public object AdditionControl { get; set; }
        public string Name { get; set; }
    }
}
