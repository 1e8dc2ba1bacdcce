/*
 * Provides the Solvent/Waste tab, whose single command calls TransferMode on the device held in
 * the tab's data context.
 */
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Scheduler.UI.UserControls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ZensaTia.Peripheral.UI.Controls
{
    public partial class SolventWasteControl : UserControl, ITabControl
    {
        public SolventWasteControl()
        {
            InitializeComponent();
        }

        public string TabName
        {
            get { return Properties.Resources.SolventWasteControl_TabName_Solvent_Waste; }
        }

        public VisibilityType VisibilityType
        {
            get { return VisibilityType.Always; }
        }

        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                // Yields null if the resource is missing or is not an IPluginCommand.
                yield return Resources["TransferModeCommand"] as IPluginCommand;
            }
        }

        public bool IsChecked
        {
            // This is a plain auto-property without change notification, so bindings to it do not
            // see later assignments.
            get; set;
        }

        private bool TransferModeCommandCanExecute(IPluginCommand arg1, object arg2)
        {
            return true;
        }

        private void TramsferModeCommandExecuted(IPluginCommand arg1, object arg2)
        {
            // Unlike the Mode tab's hard cast, this returns quietly when the context is not a
            // PperipheralTabContext or the device is not a Device.
            var context = DataContext as PperipheralTabContext;
            if (context == null)
                return;

            (context.PeripheralDevice as Device)?.TransferMode();
        }
    }
}
