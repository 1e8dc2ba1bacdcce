/*
 * Lets the user pick the export target file: the button handler opens a save dialog filtered to
 * the zchrx extension and writes the chosen path into the GroupProcessSettingsExport held as
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit
{
    /// <summary>
    /// Interaction logic for ExportSettings.xaml
    /// </summary>
    public partial class ExportSettings : UserControl
    {
        public ExportSettings()
        {
            InitializeComponent();
        }
        
        void ButtonClick(object sender, RoutedEventArgs e)
        {
            // With any other DataContext the click does nothing and no dialog opens.
            var exportSettings = DataContext as GroupProcessSettingsExport;
            if (exportSettings != null)
            {                
                var result = GuiUtils.ShowSaveFileDialog(GuiUtils.MainWindow,
                    new SystemDialogParam
                    {
                        DefaultExt = ExportExtension.Zchrx,
                        Filter =
                            GuiUtils.GetDescriptionFromExtension(ExportExtension.Zchrx, ExportExtension.ZChrxDesc)
                    });
                // A cancelled or closed dialog leaves FileName unchanged.
                if (result.Result == true)
                    exportSettings.FileName = result.FileName;
            }
        }

    }
}
