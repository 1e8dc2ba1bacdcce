/*
 * Modal picker for a converter plugin, listing in CbFormat only plugins whose IsFolderProject is
 * true. The chosen plugin's Id is saved to settings on OK and preselected on the next load.
 * Execute returns the selection after OK, otherwise null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Converter.Common.Properties;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Interaction logic for DialogCheckFormat.xaml
    /// </summary>
    public partial class DialogCheckFormat
    {
        public static IConverterPlugin Execute()
        {
            var dlg = new DialogCheckFormat { Topmost = true };
                    
            dlg.ShowDialog();
            // DialogResult is true only when BtnOkClick ran; closing the window any other way
            // makes Execute return null.
            if (dlg.DialogResult == true)
            {
                return dlg.CbFormat.SelectedItem as IConverterPlugin;
            }

            return null;
        }

        private DialogCheckFormat()
        {
            InitializeComponent();
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;

            var format = CbFormat.SelectedItem as IConverterPlugin;
            if (format != null)
            {
                // The Id is stored only when a plugin is selected; OK with no selection still
                // returns true, and Execute then yields null.
                Settings.Default.ConverterFormat = format.Id;
            }

            Close();
        }

        private void PluginsFilter(object sender, FilterEventArgs e) {
            // Rejects by default, so items that are not IConverterPlugin are hidden.
            e.Accepted = false;
            var plugin = e.Item as IConverterPlugin;
            if (plugin == null) {
                return;
            }

            if (plugin.IsFolderProject) {
                e.Accepted = true;
            }
        }

        private void DialogLoaded(object sender, RoutedEventArgs e) {
            // Searches only the items that passed the filter; if none has the stored Id, the
            // default selection stays.
            var format =
                CbFormat.Items.OfType<IConverterPlugin>().FirstOrDefault(
                    cp => cp.Id == Settings.Default.ConverterFormat);
            if (format == null) {
                return;
            }
            CbFormat.SelectedItem = format;
        }

    }
}
