/*
 * Defines a WPF user control that MEF exports as an IMnemoDevice named by FPD_ID. The exported
 * instance also acts as a factory that hands out fresh controls, each with four connectors.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;

using Welnovel.Panel.UI.Mnemo.Interfaces;


namespace Welnovel.Panel.UI.Mnemo.Devices
{
    /// <summary>
    /// FpdDeviceControl.xaml에 대한 상호 작용 논리
    /// </summary>
    [Export(typeof(IMnemoDevice))]
    public partial class FpdDeviceControl : UserControl, IMnemoDevice, IMnemoDeviceControl
    {
        public FpdDeviceControl()
        {
            InitializeComponent();
        }

        public const string FPD_ID = "FPD";

        #region IMnemoDevice 멤버

        string IMnemoDevice.DeviceName
        {
            get { return FPD_ID; }
        }

        IMnemoDeviceControl IMnemoDevice.DeviceControl
        {
            // Each access creates a new instance, so every caller gets a separate control with its
            // own connectors.
            get { return new FpdDeviceControl(); }
        }

        #endregion

        private MnemoConnector[] _connectors;
        MnemoConnector[] IMnemoDeviceControl.Connectors
        {
            // The array is built once on first access and reused afterwards; the order _connector1
            // to _connector4 gives indexes 0 to 3.
            get { return this._connectors ?? (this._connectors = new MnemoConnector[] { this._connector1, this._connector2, this._connector3, this._connector4 }); }
        }

    }
}
