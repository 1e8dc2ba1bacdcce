/*
 * Provides a tab page built from XAML that reports a fixed tab title and a constant visibility;
 * its command list and checked flag can be read by any caller but set only inside this class.
 */
using System.Collections.Generic;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.Periphery.TDS2.UI.Controls
{
    /// <summary>
    /// Interaction logic for ServiceModeControl.xaml
    /// </summary>
    public partial class ServiceModeControl : ITabControl
    {
        public ServiceModeControl()
        {
            // Loads the markup half of this partial class, so named child elements exist only
            // after this call.
            InitializeComponent();
        }

        public string TabName
        {
            get
            {
                return "Сервисный режим";
            }
        }

        public VisibilityType VisibilityType
        {
            get
            {
                // Returns a constant, so visibility never depends on this control's state.
                return VisibilityType.Always;
            }
        }

        public IEnumerable<IPluginCommand> Commands
        {
            // Readable by callers but assignable only here; holds null until assigned.
            get;
            private set;
        }

        public bool IsChecked
        {
            // Starts false until this class sets it.
            get;
            private set;
        }
    }
}
