namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// Логика взаимодействия для SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl
    {
        /// <summary>
        /// The XAML defines no content; this only loads the empty component.
        /// </summary>
        public SettingsControl()
        {
            InitializeComponent();
        }
    }
}
