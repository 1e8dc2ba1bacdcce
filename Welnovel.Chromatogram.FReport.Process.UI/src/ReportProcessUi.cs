/*
 * Supplies a WPF editor for report-processing settings: the plugin entry builds a user control
 * around a ReportSettings object and the ReportManager it exposes. Through the control the user
 * picks a report folder, creates an empty template file that is then selected in the template
 * combo box, and inserts tags into an output file name. Converters map stored template ids to
 * report wrappers for the combo box, tidy band names, choose an item template by template kind and
 * invert booleans. The constructor sets the settings and manager before InitializeComponent, so
 * XAML bindings see them when they first evaluate.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using FastReport;
using Welnovel.Chromatogram.FReport.Process.Properties;
using ComboBox = System.Windows.Controls.ComboBox;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using UserControl = System.Windows.Controls.UserControl;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Windows.Markup;
using System.IO;

namespace Welnovel.Chromatogram.FReport.Process.UI
{
    [PluginExport("Rennodex.Chromatogram.FReport.Process")]
    public class ReportProcess : IEditPlugin, IPluginMetadata
    {
        /// <summary>
        /// Plugin ID
        /// </summary>
        public string Id
        {
            get { return "Rennodex.Chromatogram.FReport.Process"; }
        }

        /// <summary>
        /// Each call creates a new control and a new ReportSettings built from the extras and data.
        /// </summary>
        public object GetUserControl(PluginData data, Extras extras)
        {
            return ReportProcessUi.GetControl(data, new ReportSettings(extras, data));
        }
    }

    public partial class ReportProcessUi : UserControl, INotifyPropertyChanged
    {
        private ReportSettings _settings;
        private PluginData _pluginData;

        public static ReportProcessUi GetControl(PluginData pluginData, ReportSettings settings)
        {
            return new ReportProcessUi(pluginData, settings);
        }

        public PluginData PluginData
        {
            get { return _pluginData; }
            set { _pluginData = value; PropertyChanged.Raise(this, "Package"); }
        }

        /// <summary>
        /// Plain auto-property with no change notification, so it has to hold its value before
        /// InitializeComponent runs.
        /// </summary>
        public ReportManager ReportManager { get; set; }
        
        private ReportProcessUi(PluginData pluginData, ReportSettings settings)
        {
            // No handler can be subscribed yet, so these assignments only store values;
            // ReportManager is taken from the settings just assigned.
            PluginData = pluginData;
            Settings = settings;
            ReportManager = Settings.ReportManager;
            
            InitializeComponent();
        }

        public ReportSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                PropertyChanged.Raise(this, "Settings");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The picker opens on the current report folder; cancelling leaves the setting unchanged.
        /// </summary>
        private void ReportFolderClick(object sender, RoutedEventArgs e)
        {
            var fbd = new FolderBrowserDialog()
            {
                ShowNewFolderButton = true,
                Description = Welnovel.Chromatogram.FReport.Process.Properties.Resources.ReportProcessUi_ReportFolderSelect,
                SelectedPath = Settings.ReportFolder
            };

            if (fbd.ShowDialog() == DialogResult.OK)
            {
                Settings.ReportFolder = fbd.SelectedPath;
            }
        }

        private void BtnCreateTemplate_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog
                {
                    DefaultExt = ".frx",
                    Filter = Welnovel.Chromatogram.FReport.Process.Properties.Resources.ReportProcessUi_TemplateFileMask,
                    InitialDirectory = this.ReportManager.TemplateFolderPath
                };

            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // Saving, waiting and looking up run on a background task; only the selection change
            // is sent back to the UI thread.
            new Task(() =>
                    {
                        using (var report = new WelnovelReport<ReportSettings>())
                        {
                            report.Save(dialog.FileName);
                        }

                        // The new template is found only if ReportManager has added it to Reports
                        // by the time this pause ends; otherwise template is null and nothing is
                        // selected.
                        System.Threading.Thread.Sleep(100);
                        
                        // Matches only file-based templates whose path equals the chosen file name
                        // exactly, including case.
                        var template = this.ReportManager.Reports.FirstOrDefault(r => r.ReportTemplate is FileReportTemplate && ((FileReportTemplate)r.ReportTemplate).Path == dialog.FileName);

                        // CmbTemplates is a UI element, so it may only be touched through the
                        // application dispatcher.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                if (template == null)
                                {
                                   return;
                                }

                                this.CmbTemplates.SelectedItem = template;
                            }));
                    }).Start();
        }

        /// <summary>
        /// Replaces the text box selection with the picked tag wrapped in percent signs, then moves
        /// the caret past it. For example, with "Run_", the caret at 4 and no selection, a tag that
        /// prints as "A" gives "Run_%A%" and a caret at 7.
        /// </summary>
        private void CbSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;

            // Ignores changes made while the drop-down is closed, which includes the reset to null
            // further down that raises this event again.
            if (comboBox == null || !comboBox.IsDropDownOpen)
            {
                return;
            }

            // If no ReportFileTags item was added, addedTag is null and the inserted text is "%%".
            var addedTag = e.AddedItems.OfType<ReportFileTags>().FirstOrDefault();
            var tag = string.Format("%{0}%", addedTag);
            var position = TbUserFileName.SelectionStart;

            TbUserFileName.Text = TbUserFileName.Text.Remove(TbUserFileName.SelectionStart,
                                                             TbUserFileName.SelectionLength);
            TbUserFileName.Text = TbUserFileName.Text.Insert(position, tag);
            TbUserFileName.SelectionStart = position + tag.Length;

            comboBox.IsDropDownOpen = false;
            comboBox.SelectedItem = null;

            // Sends the edited text to the bound source at once rather than waiting for the
            // binding's own update trigger.
            var bindingExpression = TbUserFileName.GetBindingExpression(TextBox.TextProperty);

            if (bindingExpression == null)
            {
                return;
            }

            bindingExpression.UpdateSource();
        }
    }

    /// <summary>
    /// Converts between a stored template id and a ReportWrapper in ReportManager.Reports; the
    /// converter parameter must be a FrameworkElement whose DataContext is the ReportProcessUi.
    /// </summary>
    internal class ReportConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var templateId = (string) value;
            var element = parameter as FrameworkElement;

            if (element == null)
            {
                return Binding.DoNothing;
            }

            var processUi = element.DataContext as ReportProcessUi;

            if (processUi == null)
            {
                return null;
            }

            // An unknown or null id falls back to the first report, and to null if there are no
            // reports.
            return processUi.ReportManager.Reports.FirstOrDefault(r => string.Equals(r.ReportTemplate.Id, templateId)) ??
                   processUi.ReportManager.Reports.FirstOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var element = parameter as FrameworkElement;

        	if (element == null)
        	{
        		return Binding.DoNothing;
        	}

            var processUi = element.DataContext as ReportProcessUi;

            if (processUi == null)
            {
                return null;
            }

            var reportWrapper = value as ReportWrapper;

            // With no wrapper selected, the current TemplatePath is kept only when some report has
            // that id; otherwise null is written back.
            if (reportWrapper == null)
            {
                return processUi.ReportManager.Reports.Any(r => r.ReportTemplate.Id == processUi.Settings.TemplatePath)
                           ? processUi.Settings.TemplatePath
                           : null;
            }

            return reportWrapper.ReportTemplate.Id;
        }
    }

    [System.Windows.Markup.MarkupExtensionReturnType(typeof(IValueConverter))]
    internal class BandNameConverter : System.Windows.Markup.MarkupExtension, IValueConverter 
    {
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
        	return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Underscores become spaces and every "END" and "SHOW" is removed wherever it appears,
            // so "DATA_END" becomes "DATA " with a trailing space and "APPEND" becomes "APP".
            return value.ToString().Replace("_", " ").Replace("END", "").Replace("SHOW", "");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal class ReportNameTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public System.Windows.DataTemplate FileTemplate { get; set; }
        public System.Windows.DataTemplate ResourceTemplate { get; set; }
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            var report = item as ReportWrapper;

            if (report == null)
            {
                return null;
            }

            // Any template that is not file-based gets ResourceTemplate; items that are not
            // ReportWrapper get null, so the default template applies.
            return report.ReportTemplate is FileReportTemplate ? this.FileTemplate : this.ResourceTemplate;        

        }
    }

    internal class InverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // true becomes false and false becomes true; null or a non-bool value gives null,
            // which GetValueOrDefault turns into false.
            return (!(value as bool?)).GetValueOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same mapping as Convert, so a non-bool value coming back also becomes false.
            return (!(value as bool?)).GetValueOrDefault();
        }
    }
}
