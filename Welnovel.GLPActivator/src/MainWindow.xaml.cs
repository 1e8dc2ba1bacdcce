/*
 * Runs a one-time setup that picks a folder for GLP data, protects it and records it as the GLP
 * root folder. On load, CheckSetuped reads the stored root folder and fills the bound GLPPath,
 * Text and ButtonText; an unconfigured machine without the needed rights gets a message and the
 * window closes. Button_SelectClick changes GLPPath through a folder dialog. Button_ApplyClick
 * either closes the window, or validates and confirms the path, trims it, protects it, stores it,
 * writes an activation journal entry and re-runs CheckSetuped so the UI switches state.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Welnovel.Account;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.GLPActivator.Properties;
using Welnovel.GLPLibrary;
using Microsoft.Win32;
using MessageBox=System.Windows.MessageBox;

namespace Welnovel.GLPActivator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {        
        /// <summary>
        /// Resolved once when the type is first initialized, before the constructor's language
        /// setup runs, so it uses the culture current at that moment.
        /// </summary>
        private static string Caption = Properties.Resources.MainWindow_Caption_Внимание;

        private string _glpPath;
        public string GLPPath
        {
            get => _glpPath;
            set
            {
                _glpPath = value;
                OnPropertyChanged(nameof(GLPPath));
            }
        }

        private bool _isSetuped;
        public bool IsSetuped
        {
            get => _isSetuped;
            set
            {
                _isSetuped = value;
                OnPropertyChanged(nameof(IsSetuped));
            }
        }

        private string _text;
        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        private string _buttonText;
        public string ButtonText
        {
            get => _buttonText;
            set
            {
                _buttonText = value;
                OnPropertyChanged(nameof(ButtonText));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Every bound property setter calls this, so the XAML bindings refresh on each
            // assignment, even when the value is unchanged.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public MainWindow()
        {
            Welnovel.Analytic31.CommonClasses.Language.SetupRegLanguage();
            InitializeComponent();
            Loaded += (sender, args) =>
            {
                CheckSetuped();
                // Rights matter only before setup; once a root folder exists the window just
                // offers Close.
                if (!IsSetuped && !CheckRights())
                {
                    MessageBox.Show(this, Properties.Resources.MainWindow_MainWindow_Пожалуйста__запустите_программу_от_имени_администратора, Caption, 
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    // Close is queued on the dispatcher rather than called directly inside the
                    // Loaded handler.
                    Dispatcher.BeginInvoke(new Action(Close));
                }
            };
        }

        private void CheckSetuped()
        {
            var rootFolder = GLPCommon.RootFolder;
            try
            {
                // Directory.Exists also returns false for a folder the process cannot reach, which
                // counts as not set up.
                IsSetuped = !string.IsNullOrEmpty(rootFolder) && Directory.Exists(rootFolder);
                // Default proposal on the system drive: with a system directory of
                // C:\Windows\System32 this gives C:\Analytic 3 Audit.
                GLPPath = IsSetuped ? rootFolder : Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), "Analytic 3 Audit");
            }
            catch (Exception)
            {
                // GLPPath keeps whatever value it had before the exception.
                IsSetuped = false;
            }
            Text = IsSetuped ? Properties.Resources.MainWindow_MainWindow_Папка_для_хранения_GLP_данных_ : Properties.Resources.MainWindow_Выберите_папку_для_хранения_GLP_данных;
            ButtonText = IsSetuped ? Properties.Resources.MainWindow_CheckSetuped_Закрыть : Properties.Resources.MainWindow_CheckSetuped_Установить;
        }

        private void Button_SelectClick(object sender, RoutedEventArgs e)
        {
            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens at the current path; cancelling leaves GLPPath unchanged.
            folderBrowserDialog.SelectedPath = GLPPath;
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                GLPPath = folderBrowserDialog.SelectedPath;
            }
        }

        private void Button_ApplyClick(object sender, RoutedEventArgs e)
        {
            // After setup the apply button is labelled as Close and only closes the window.
            if (IsSetuped)
            {
                Close();
                return;
            }

            if (MessageBox.Show(this, Properties.Resources.MainWindow_WarnMessage, Caption, 
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                return;

            string path = GLPPath;
            if (string.IsNullOrEmpty(path))
            {
                MessageBox.Show(this, string.Format(Properties.Resources.MainWindow_Button_ApplyClick_Не_верный_путь___0__, GLPPath), Caption, 
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            var dataPath = Analytic3DataPath.Root;
            // The GLP folder may not overlap the Analytic 3 data root in either direction, as
            // judged by GLPCommon.IsIntersectPath.
            if (GLPCommon.IsIntersectPath(path, dataPath))
            {
                MessageBox.Show(this, string.Format(Properties.Resources.MainWindow_Button_ApplyClick_Указанный_путь____0____пересекается_с_папкой_данных_Аналитика_3____1___, 
                    path, dataPath), Caption, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Only an existing, non-empty folder needs this extra confirmation; a missing or empty
            // folder goes straight on.
            if (Directory.Exists(path) && Directory.EnumerateFileSystemEntries(path).Any() && 
                MessageBox.Show(this, string.Format(Properties.Resources.MainWindow_Button_ApplyClick_После_установки_папка_и_все_её_содержимое_станет_недоступно__Вы_уверены_что_хотите_установить_журнал_GLP_в_папку___0__, path), Caption, 
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            // Example: "D:\GLP\\" becomes "D:\GLP", while "D:\" stays as it is.
            try
            {
                // Trailing backslashes are stripped before the path is stored, but a
                // single-character path or a drive root keeps its last character.
                while (path.Length > 1 && path.EndsWith("\\") && path != Path.GetPathRoot(path))
                {
                    path = path.Substring(0, path.Length - 1);
                }

                // Protection runs before the root folder is stored, so if it throws, RootFolder is
                // not written and the exception text is shown instead.
                Secure(path);

                GLPCommon.RootFolder = path;   
                
                var am = AccountManager.Instance;
                // The activation entry is written only after RootFolder is set.
                GLPCommon.AddToSystemJournalForce("GLP", JournalAction.Activation, "");

                MessageBox.Show(this, string.Format(Properties.Resources.MainWindow_Button_ApplyClick_Папка_с_журналами___0___успешно_установлена_, path), Caption, 
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, exception.ToString(), Caption, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // Runs on success and on failure, so the labels and IsSetuped reflect whatever
            // RootFolder now holds.
            CheckSetuped();
        }

        private bool CheckRights()
        {
            try
            {
                // Opening the key for writing fails without sufficient rights, which the catch
                // turns into false; the key handle is disposed at once.
                using (Registry.LocalMachine.OpenSubKey(@"Software\Welnovel\GLP", true))
                {
                }
                return SecureUser.IsCurrentUserAdmin;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Secure(string path)
        {
            if (!SecureUser.IsExists)
            {
                // A password is generated only when the secure user does not exist yet: 32 hex
                // digits from a new GUID followed by a fixed suffix.
                SecureUser.Password = Guid.NewGuid().ToString("N") + "!#$%&+-*/.ABCDEF";
            }

            // An existing folder is protected in place; a missing one is created through
            // SecureFolder.Create.
            if (Directory.Exists(path))
            {
                var timeout = TimeSpan.FromSeconds(0.5);
                // Starting one timeout in the past lets the first progress callback draw a dot at
                // once.
                var lastTime = DateTime.UtcNow - timeout;
                SecureFolder.Protect(path, () =>
                {
                    // Throttles progress to one dot per half second: callbacks at 0, 0.2 and 0.6 s
                    // add dots at 0 and 0.6 s.
                    if (DateTime.UtcNow - lastTime < timeout)
                        return;

                    // Dispatcher.Invoke runs the text update on the window's UI thread whichever
                    // thread raises the callback.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        txtBlock.Text += ".";
                    }));
                    lastTime = DateTime.UtcNow;
                });

                Console.WriteLine();
            }
            else
            {
                SecureFolder.Create(path);
            }
        }

    }
}
