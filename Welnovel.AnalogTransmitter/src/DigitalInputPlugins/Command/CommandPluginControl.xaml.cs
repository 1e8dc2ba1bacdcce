/*
 * Code-behind for the command plugin's settings view; CommandProcessor.Presenter binds it to the
 * processor's CommandSettings.
 */
using System.Windows.Controls;

namespace Welnovel.AnalogTransmitter.DigitalInputPlugins.Command
{
    /// <summary>
    /// Interaction logic for CommandPluginControl.xaml
    /// </summary>
    public partial class CommandPluginControl : UserControl
    {
        public CommandPluginControl()
        {
            InitializeComponent();
        }
    }
}
