/*
 * Editor for an IMSDEmulator held in a dependency property. Its button opens a file dialog
 * filtered to .msdx files, starting from the emulator's current SourceFileName and that file's
 * folder. The chosen path is written back to SourceFileName.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.SpecialControls.Service {
    /// <summary>
    /// Interaction logic for MSDEmulatorEdit.xaml
    /// </summary>
    public partial class MSDEmulatorEdit {
        public static readonly DependencyProperty MsdEmulatorProperty = DependencyProperty.Register("MsdEmulator", typeof (IMSDEmulator), typeof (MSDEmulatorEdit), new PropertyMetadata(null));

        public MSDEmulatorEdit() {
            InitializeComponent();
        }

        public IMSDEmulator MsdEmulator {
            get { return (IMSDEmulator) GetValue(MsdEmulatorProperty); }
            set { SetValue(MsdEmulatorProperty, value); }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            string file = MsdEmulator.SourceFileName;
            var result = GuiUtils.ShowOpenFileDialog(null, new SystemDialogParam {FileName = file, InitialDirectory = System.IO.Path.GetDirectoryName(file), Filter = GuiUtils.GetDescriptionFromExtension(".msdx", "Файлы МСД")});
            // Only a Result equal to true updates the file. False, null or any other value leaves
            // SourceFileName unchanged.
            if (true.Equals(result.Result)) {
                MsdEmulator.SourceFileName = result.FileName;
            }
        }
    }
}
