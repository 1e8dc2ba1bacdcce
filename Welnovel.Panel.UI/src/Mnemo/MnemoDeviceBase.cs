using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Welnovel.Panel.UI.Mnemo.Interfaces;

namespace Welnovel.Panel.UI.Mnemo
{
    /// <summary>
    /// A device tile placed on a ChannelPanel; its content is the device's IMnemoDevice control.
    /// </summary>
    public class MnemoDeviceBase : ContentControl
    {
        /// <summary>
        /// Id of the device whose panel holds this tile (ProtocolName and Index), empty outside a
        /// device.
        /// </summary>
        public string ParentDeviceId { get; set; }

        public IEnumerable<MnemoConnector> Connectors
        {
            get
            {
                var device = Content as IMnemoDevice;
                return device?.DeviceControl?.Connectors ?? Enumerable.Empty<MnemoConnector>();
            }
        }
    }

    /// <summary>
    /// Drag data format of a device tile being moved between panels.
    /// </summary>
    public class MnemoDeviceDragDropContainer
    {
    }
}
