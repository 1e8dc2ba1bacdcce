/*
 * Defines a user control that MEF exports as an IMnemoDevice named HSS_ID. Through DeviceControl
 * it supplies new controls, and each control lists its four connectors.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;

using Welnovel.Panel.UI.Mnemo.Interfaces;

namespace Welnovel.Panel.UI.Mnemo.Devices
{
    /// <summary>
    /// HssDeviceControl.xaml에 대한 상호 작용 논리
    /// </summary>
    [Export(typeof(IMnemoDevice))]
	public partial class HssDeviceControl : UserControl, IMnemoDevice, IMnemoDeviceControl
	{
		public HssDeviceControl()
		{
			this.InitializeComponent();
		}

        public const string HSS_ID = "HSS";

        #region IMnemoDevice 멤버

        string IMnemoDevice.DeviceName
        {
            get { return HSS_ID; }
        }

        IMnemoDeviceControl IMnemoDevice.DeviceControl
        {
            // The property returns a new control on every read, so repeated calls never share a
            // visual tree.
            get { return new HssDeviceControl(); }
        }

        #endregion

        private MnemoConnector[] _connectors;
        MnemoConnector[] IMnemoDeviceControl.Connectors
        {
            // The connector list is filled lazily and cached, so later reads return the same
            // array; InitializeComponent in the constructor assigns the four fields beforehand.
            get { return this._connectors ?? (this._connectors = new MnemoConnector[] { this._connector1, this._connector2, this._connector3, this._connector4 }); }
        }

    }


}
