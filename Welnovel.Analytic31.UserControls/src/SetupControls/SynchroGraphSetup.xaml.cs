/*
 * Wraps an inner spectrSetup control and exposes its Settings typed as SynchroGraphSettings,
 * keeping no copy of its own.
 */
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Логика взаимодействия для SynchroGraphSetup.xaml
    /// </summary>
    public partial class SynchroGraphSetup : UserControl
    {
        public SynchroGraphSetup()
        {
            InitializeComponent();
        }

        public SynchroGraphSettings Settings
        {
            get
            {
                // The cast fails if the inner control's Settings was set somewhere else to an
                // object of another type.
                return (SynchroGraphSettings)spectrSetup.Settings;
            }
            set
            {
                spectrSetup.Settings = value;
            }
        }
    }
}
