/*
 * Hosts the process list and the editor area for one plugin session. ProcessView is this
 * instance's own view over ReportManager.Processes. Selecting a process puts either the built-in
 * SmartReportControl or another plugin's editor into EditorContent. SmartReportControl's manager
 * is bound to this Ui's ReportSettingsManager, so replacing the manager updates the inner control,
 * and the replaced manager is disposed. PluginData and Extras are handed to other plugins' editors
 * when they are created.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.UI.UserControls;

namespace Welnovel.Chromatogram.SmartReport.Process.UI
{
    public partial class Ui
    {
        public static readonly DependencyProperty ReportSettingsManagerProperty = DependencyProperty.Register(
                "ReportSettingsManager", typeof (ReportSettingsManager), typeof (Ui),
                new FrameworkPropertyMetadata(null, ManagerChanged));
        public static readonly DependencyProperty PluginDataProperty = DependencyProperty.Register(
            "PluginData", typeof(PluginData), typeof(Ui), new PropertyMetadata(null));
        public static readonly DependencyProperty ExtrasProperty = DependencyProperty.Register(
            "Extras", typeof(Extras), typeof(Ui), new PropertyMetadata(null));
        public static readonly DependencyProperty EditorContentProperty = DependencyProperty.Register(
                "EditorContent", typeof (object), typeof (Ui), new PropertyMetadata(null));
        SmartReportControl SmartReportControl;

        /// <summary>
        /// Disposes the previous manager whenever a new one is assigned, so nothing may keep using
        /// a manager after it has been replaced.
        /// </summary>
        static void ManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = e.OldValue as ReportSettingsManager;
            if (manager != null) manager.Dispose(); 
        }

        public ReportSettingsManager ReportSettingsManager
        {
            get { return (ReportSettingsManager)GetValue(ReportSettingsManagerProperty); }
            set { SetValue(ReportSettingsManagerProperty, value); }
        }
       
        public PluginData PluginData
        {
            get { return (PluginData)GetValue(PluginDataProperty); }
            set { SetValue(PluginDataProperty, value); }
        }

        public Extras Extras
        {
            get { return (Extras)GetValue(ExtrasProperty); }
            set { SetValue(ExtrasProperty, value); }
        }

        public object EditorContent 
        {
            get { return GetValue(EditorContentProperty); }
            set { SetValue(EditorContentProperty, value); }
        }
        bool _isShowReport2;

        public bool IsShowReport2
        {
            get { return _isShowReport2; }
            set
            {
                _isShowReport2 = value;

                // Each assignment replaces the filter on this Ui's own view of
                // ReportManager.Processes, so other Ui instances are not affected.
                ProcessView.Filter = o =>
                {
                    var plugin = (IProcessPlugin) o;

                    if (_isShowReport2)
                    {
                        return true;
                    }
                    // With the flag off, any process whose Id contains "Report2" is hidden; an id
                    // such as "X.Report2" is dropped from the list.
                    return !plugin.Id.Contains("Report2");
                };
            }
        }

        public ICollectionView ProcessView { get; set; }

        public Ui()
        {
            SmartReportControl = new SmartReportControl();
            // Binding instead of a one-time copy keeps the inner control on whatever manager is
            // current, including ones GetUserControl3 assigns later.
            SmartReportControl.SetBinding(SmartReportControl.ReportSettingsManagerProperty, new Binding("ReportSettingsManager") { Source = this });

            // ProcessView raises no change notification, so the view is created before the XAML is
            // loaded.
            ProcessView = new CollectionViewSource { Source = ReportManager.Processes }.View;
            InitializeComponent();
        }

        public TabControl TabControl
        {
            get
            {
                return SmartReportControl.TcSettings;
            }
        }

        void ProcessSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Events that only deselect items are ignored, so the current editor stays in place.
            if (e.AddedItems.Count == 0) return;
            var process = e.AddedItems.OfType<IProcessPlugin>().FirstOrDefault();
            SetControl(process);
        }

        void SetControl(IProcessPlugin plugin)
        {
            if (plugin == null) return;
            // Cleared first, so an unknown process leaves the area empty instead of showing the
            // previous editor.
            EditorContent = null;

            // default
            if (plugin.Id == "Rennodex.Chromatogram.SmartReport.Process")
            {
                EditorContent = SmartReportControl;
                return;
            }

            // Any other process shows the control of its registered edit plugin; if none is
            // registered, the area stays empty.
            var editor = ReportManager.GetEdit(plugin.Id);
            if (editor == null) return;
            EditorContent = editor.GetUserControl(PluginData, Extras);
        }

        void LbProcessesLoaded(object sender, RoutedEventArgs e)
        {
            // Selects the first process when nothing is selected yet.
            if (LbProcesses.SelectedValue == null)
                LbProcesses.SelectedIndex = 0;
        }
    }
}
