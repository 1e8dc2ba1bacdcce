/*
 * A WPF control that copies the text of a chosen mode template file into the plugin settings. The
 * plugin sets Settings and Master through these dependency properties on its captured
 * synchronization context. TemplateSelected then reads the selected file and stores its content in
 * TextMode, which the plugin hands out as its mode part. The control offers no commands.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Panel.Periphery.Common;
using PassivePeripheryCommon.UserControls;


namespace Welnovel.Panel.Periphery.ThirdPartyPlugin.UserControls
{
    /// <summary>
    /// Логика взаимодействия для Mode.xaml
    /// </summary>
    public partial class Mode : IPluginControl, IPassivePluginControl
    {
        public Mode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Typed as the shared base settings; TemplateSelected acts only when the value is a
        /// ThirdPartyPluginSettings.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings", typeof(PassivePeripheryCommon.PassivePeripherySettings), typeof(Mode), new PropertyMetadata(null));
        public PassivePeripheryCommon.PassivePeripherySettings Settings
        {
            get { return (PassivePeripheryCommon.PassivePeripherySettings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        public static readonly DependencyProperty MasterProperty = DependencyProperty.Register("Master", typeof(IPeripheryPluginMaster), typeof(Mode), new PropertyMetadata(null));
        public IPeripheryPluginMaster Master
        {
            get { return (IPeripheryPluginMaster)GetValue(MasterProperty); }
            set { SetValue(MasterProperty, value); }
        }

        public IEnumerable<IPluginCommand> Commands
        {
            get { yield break; }
        }

        public FrameworkElement Control
        {
            get { return this; }
        }

        private static readonly string ControlTitle = Properties.Resources.Mode_ControlTitle;
        public string Title
        {
            get { return ControlTitle; }
        }

        public Brush TitleForeground
        {
            get { return Brushes.Black; }
        }

        public bool IsActive { get; set; }

        private void TemplateSelected(object sender, SelectionChangedEventArgs e)
        {
            // Selected items are full file paths. A deselection, an empty name or a file removed
            // since it was listed leaves TextMode unchanged.
            var selectedFile = e.AddedItems.OfType<string>().FirstOrDefault();
            if (string.IsNullOrEmpty(selectedFile)) return;
            if (!System.IO.File.Exists(selectedFile)) return;
            var settings = Settings as ThirdPartyPluginSettings;
            if (settings == null) return;
            // Reads the whole file and decodes it with Encoding.Default, which on .NET Framework
            // is the system's default code page.
            settings.TextMode = System.Text.Encoding.Default.GetString(System.IO.File.ReadAllBytes(selectedFile));
        }
    }
}
