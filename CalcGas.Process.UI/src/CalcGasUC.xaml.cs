using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Welnovel.Chromatogram.Model;
using CalcGas.Process.UI.Properties;

namespace CalcGas.Process.UI
{
    /// <summary>
    /// Interaction logic for CalcGasUC.xaml
    /// </summary>
    public partial class CalcGasUC : UserControl, INotifyPropertyChanged
    {
        private CalcGasSettings _settings;

        public CalcGasSettings Settings { 
            get { return _settings; }
            set
            {
                _settings = value;
                // The XAML binds through Settings, so replacing the object must raise this or both
                // text boxes keep showing the old values.
                OnPropertyChanged("Settings");
            }
        }

        public CalcGasUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Выбор каталога для вывода файлов 
        /// </summary>
        private void OpenFolderClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = Properties.Resources.SelectFolder,
                RootFolder = System.Environment.SpecialFolder.MyComputer
            };
            if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // The match is on any part of the path, so a folder elsewhere whose name contains
            // either word is refused too. A refusal leaves the folder unchanged and shows no
            // message.
            if (folderBrowserDialog.SelectedPath.ToLower().Contains("windows") ||
                folderBrowserDialog.SelectedPath.ToLower().Contains("program files"))
                return;

            _settings.ReportFolder = folderBrowserDialog.SelectedPath;
        }

        /// <summary>
        /// Вызов меню форматов
        /// </summary>
        private void FileFormatClick(object sender, RoutedEventArgs e)
        {
            // The left click opens the menu that otherwise only a right click shows.
            if (FileFormat.ContextMenu != null)
            {
                FileFormat.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Выбор переменных из списка для формирования имени файла отчета
        /// </summary>
        private void SelectVariable(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem) sender;

            // The tag is appended at the end of the name, not at the caret, so two picks in a row
            // give, for example, "%Number%%User%".
            _settings.ReportFile += menuItem.Tag.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
