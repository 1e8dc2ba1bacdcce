/*
 * Admin-only tab that lists the log files of the TdsDevice bound to Grd, and lets the user
 * download them as text or binary, delete them one by one, or clear them all. Each row command
 * reads the file name from the DataContext of the element that raised it and acts through the
 * device's Instrument. The file list is reloaded when the tab becomes visible and after a single
 * delete. ModeConverter turns a mode id and a TdsModes collection into that mode's display name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Periphery.TDS2.UI.Helpers;
using Welnovel.Periphery.TDS2.UI.Properties;

namespace Welnovel.Periphery.TDS2.UI.Controls
{
    using PluginCommand = Welnovel.Periphery.TDS2.UI.Helpers.PluginCommand;
    /// <summary>
    /// Interaction logic for LogTab.xaml
    /// </summary>
    public partial class LogTab : UserControl, ITabControl
    {
        public LogTab()
        {
            InitializeComponent();
        }

        public string TabName => Properties.Resources.LogTab_TabName;

        public VisibilityType VisibilityType
        {
            get { return VisibilityType.OnlyInAdminMode; }
        }

        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                // The command object is declared as a resource in the XAML; if the entry is not an
                // IPluginCommand, the 'as' cast yields null instead.
                yield return Resources["ClearFilesCommand"] as IPluginCommand;

            }
        }

        public bool IsChecked { get; set; }

        private void CommandDownloadExecute(object sender, ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            // OriginalSource is the element inside the file row that raised the command, so its
            // DataContext is the file name string.
            var element = executedRoutedEventArgs.OriginalSource as FrameworkElement;
            if (element == null) { return; }
            var fileName = element.DataContext as string;
            var dev = Grd.DataContext as TdsDevice;
            dev?.Instrument.DownloadFile(fileName);
        }

        private void CommandDeleteExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element == null) { return; }
            var fileName = element.DataContext as string;
            var dev = Grd.DataContext as TdsDevice;
            // When no device is bound, the delete is skipped and so is the list reload below.
            dev?.Instrument.DeleteFile(fileName);
            if (dev == null) { return; }
            dev.Instrument.UpdateLogFiles();
        }

        private void VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the hidden transition is ignored; any other new value reloads the file list.
            if (false.Equals(e.NewValue)) { return; }
            var dev = Grd.DataContext as TdsDevice;
            dev?.Instrument.UpdateLogFiles();
        }

        private void CommandDownloadBinaryExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element == null) { return; }
            var fileName = element.DataContext as string;
            var dev = Grd.DataContext as TdsDevice;
            dev?.Instrument.DownloadBinaryFile(fileName);
        }

        private bool CommandClearFilesCanExecute(PluginCommand arg)
        {
            return true;
        }

        private void CommandClearFilesExecuted(PluginCommand obj)
        {
            // The delete runs only in the confirm callback; the cancel callback is empty, so
            // declining leaves the files untouched.
            MessageHelper.Confirm(Properties.Resources.DeleteAllFilesConfirm, new string[0], () =>
            {
                var dev = Grd.DataContext as TdsDevice;
                dev?.Instrument.ClearFiles();
            }, ()=> { });
        }
    }

    internal class ModeConverter : MultiConverterBase<ModeConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] must be the id string and values[1] the TdsModes; for id "a" and modes {a:
            // "Day"}, the result is "Day", and an unknown id gives null.
            var id = values[0] as string;
            var modes = values[1] as TdsModes;
            if (id == null || modes == null) { return null; }
            var mode = modes.FirstOrDefault(m => m.Id == id);
            return mode?.Name;
        }
    }
}
