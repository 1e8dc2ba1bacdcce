/*
 * Defines a user control exported through MEF as an IMnemoDevice named "J". It creates fresh
 * controls through DeviceControl, and each control offers four connectors.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;

using Welnovel.Panel.UI.Mnemo.Interfaces;


namespace Welnovel.Panel.UI.Mnemo.Devices
{
	/// <summary>
	/// JDeviceControl.xaml에 대한 상호 작용 논리
	/// </summary>
    [Export(typeof(IMnemoDevice))]
    public partial class JDeviceControl : UserControl, IMnemoDevice, IMnemoDeviceControl
	{
		public JDeviceControl()
		{
			this.InitializeComponent();
		}

        public const string J_ID = "J";

        #region IMnemoDevice 멤버

        string IMnemoDevice.DeviceName
        {
            // This returns the same text as J_ID.
            get { return "J"; }
        }

        IMnemoDeviceControl IMnemoDevice.DeviceControl
        {
            // Every read returns a newly constructed control with its own connectors.
            get { return new JDeviceControl(); }
        }

        #endregion

        private MnemoConnector[] _connectors;
        MnemoConnector[] IMnemoDeviceControl.Connectors
        {
            // The array is created on first use and then reused; index 0 is _connector1 and index
            // 3 is _connector4.
            get { return this._connectors ?? (this._connectors = new MnemoConnector[] { this._connector1, this._connector2, this._connector3, this._connector4 }); }
        }

	}
}
