/*
 * Code-behind for the global error settings view, which GlobalErrorProcessor.Presenter binds to
 * its GlobalErrorSettings.
 */
using System.Windows.Controls;

namespace Welnovel.AnalogTransmitter.DigitalInputPlugins.GlobalError
{
    public partial class GlobalErrorPluginControl : UserControl 
    {
        public GlobalErrorPluginControl()
        {
            InitializeComponent();
        }
    }
}
