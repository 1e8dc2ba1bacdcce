/*
 * Holds the peripheral device and plugin for a tab; only code in this assembly can set them.
 */
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    public class PperipheralTabContext
    {
        public IPeripheralDevice PeripheralDevice
        {
            get;
            internal set;
        }
        
        public IPeripheralPlugin PeripheralPlugin
        {
            get;
            internal set;
        }


    }
}
