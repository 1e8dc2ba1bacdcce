/*
 * Defines a user control that MEF exports as an IMnemoDevice under MV_ID. DeviceControl gives out
 * new controls, and each exposes its four connectors as a cached array.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;

using Welnovel.Panel.UI.Mnemo.Interfaces;


namespace Welnovel.Panel.UI.Mnemo.Devices
{
	/// <summary>
	/// MvDeviceControl.xaml에 대한 상호 작용 논리
	/// </summary>
    [Export(typeof(IMnemoDevice))]
    public partial class MvDeviceControl : UserControl, IMnemoDevice, IMnemoDeviceControl
	{
		public MvDeviceControl()
		{
			this.InitializeComponent();
		}

        public const string MV_ID = "MV";

        #region IMnemoDevice 멤버

        string IMnemoDevice.DeviceName
        {
            get { return MV_ID; }
        }

        IMnemoDeviceControl IMnemoDevice.DeviceControl
        {
            // A new control comes back from each read, so two placements of this device never
            // share elements.
            get { return new MvDeviceControl(); }
        }

        #endregion

        private MnemoConnector[] _connectors;
        MnemoConnector[] IMnemoDeviceControl.Connectors
        {
            // The array is built once and reused afterwards; the fields it reads are set by
            // InitializeComponent in the constructor.
            get { return this._connectors ?? (this._connectors = new MnemoConnector[] { this._connector1, this._connector2, this._connector3, this._connector4 }); }
        }

	}
}
