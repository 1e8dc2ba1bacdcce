/*
 * IMnemoDevice export named "TDS": the exported instance hands out a new control on each
 * DeviceControl access, and each control gathers its four connectors into a cached array.
 */
using System.Windows.Controls;
using Welnovel.Panel.UI.Mnemo.Interfaces;
using System.ComponentModel.Composition;

namespace Welnovel.Panel.UI.Mnemo.Devices
{
    /// <summary>
    /// Interaction logic for TdsDeviceControl.xaml
    /// </summary>
    [Export(typeof(IMnemoDevice))]
    public partial class TdsDeviceControl : UserControl, IMnemoDevice, IMnemoDeviceControl
    {
        public TdsDeviceControl()
        {
            InitializeComponent();
        }

        #region Публичные методы

        string IMnemoDevice.DeviceName => TDS_ID;

        public const string TDS_ID = "TDS";

        IMnemoDeviceControl IMnemoDevice.DeviceControl => new TdsDeviceControl();

        private MnemoConnector[] _connectors;

        /// <summary>
        /// Built on first access because field initializers run before InitializeComponent assigns
        /// the named connectors.
        /// </summary>
        MnemoConnector[] IMnemoDeviceControl.Connectors => _connectors ?? (_connectors = new[] { _connector1, _connector2, _connector3, _connector4 });

        #endregion
    }
}
