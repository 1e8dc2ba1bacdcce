/*
 * IMnemoDevice export named "TCD": the exported instance hands out a new control on each
 * DeviceControl access, and each control gathers its four connectors into a cached array.
 */
using System.Windows.Controls;
using Welnovel.Panel.UI.Mnemo.Interfaces;
using System.ComponentModel.Composition;

namespace Welnovel.Panel.UI.Mnemo.Devices
{
    /// <summary>
    /// Interaction logic for TcdDeviceControl.xaml
    /// </summary>
    [Export(typeof(IMnemoDevice))]
    public partial class TcdDeviceControl : UserControl, IMnemoDevice, IMnemoDeviceControl
    {
        public TcdDeviceControl()
        {
            InitializeComponent();
        }

        #region Публичные методы

        string IMnemoDevice.DeviceName => TCD_ID;

        public const string TCD_ID = "TCD";

        IMnemoDeviceControl IMnemoDevice.DeviceControl => new TcdDeviceControl();

        private MnemoConnector[] _connectors;

        /// <summary>
        /// Built on first access because field initializers run before InitializeComponent assigns
        /// the named connectors.
        /// </summary>
        MnemoConnector[] IMnemoDeviceControl.Connectors => _connectors ?? (_connectors = new[] { _connector1, _connector2, _connector3, _connector4 });

        #endregion
    }
}
