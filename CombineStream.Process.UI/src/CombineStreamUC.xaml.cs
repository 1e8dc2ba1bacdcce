/*
 * Code-behind for a user control that exposes a settings object and a list of saved settings names
 * for binding. The names come from the top-level .xml files in SettingsDir. They are rescanned
 * when the directory is set and again in the mouse-move handler, with change notifications raised
 * each time.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;
using System.Windows.Input;
using System.Windows.Shapes;
using System.ComponentModel;
using CombineStream.Process;
using System.IO;

namespace CombineStream.Process.UI
{
    public partial class CombineStreamUC : UserControl, INotifyPropertyChanged
    {
        private CombineStreamSettings _settings;
        public CombineStreamSettings Settings
        {
            get { return _settings; }
            set { _settings = value; OnPropertyChanged("Settings"); }
        }
        private string _settingsDir;
        public string SettingsDir
        {
            get { return _settingsDir; }
            set
            {
                _settingsDir = value;
                // A missing or null directory skips the scan and leaves SettingsNames at its
                // previous value, but the notifications below still fire.
                if (Directory.Exists(SettingsDir))
                {
                    string[] files = Directory.GetFiles(SettingsDir, "*.xml", SearchOption.TopDirectoryOnly);
                    // Example: a.xml and b.xml give the names a and b; files in subfolders are not
                    // listed.
                    SettingsNames = files.Select(System.IO.Path.GetFileNameWithoutExtension).ToArray();
                }
                OnPropertyChanged("SettingsDir"); OnPropertyChanged("SettingsNames");
            }
        }

        private string[] _settingsNames;
        public string[] SettingsNames
        {
            get { return _settingsNames; }
            set { _settingsNames = value; OnPropertyChanged("SettingsNames"); }
        }

        public CombineStreamUC()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ComboBoxMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Rescanning here lets files saved after the control was created appear in the list.
            if (!Directory.Exists(SettingsDir)) return;
            string[] files = Directory.GetFiles(SettingsDir, "*.xml", SearchOption.TopDirectoryOnly);
            SettingsNames = files.Select(System.IO.Path.GetFileNameWithoutExtension).ToArray();
            OnPropertyChanged("SettingsNames");
        }
    }
}
