/*
 * Defines a user control that MEF exports as an IMnemoDevice named "O". It also implements
 * IContainerMnemoDevice, exposing the ChannelPanel held by its _hostedPanel element. Unlike the
 * other devices, it reports no connectors, and DeviceControl creates a new instance for each
 * caller.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;

using Welnovel.Panel.UI.Mnemo.Interfaces;


namespace Welnovel.Panel.UI.Mnemo.Devices
{
    /// <summary>
    /// ODeviceControl.xaml에 대한 상호 작용 논리
    /// </summary>
    [Export(typeof(IMnemoDevice))]
    public partial class ODeviceControl : UserControl, IMnemoDevice, IContainerMnemoDevice, IMnemoDeviceControl
    {
        public ODeviceControl()
        {
            this.InitializeComponent();
        }

        public const string O_ID = "O";

        #region IMnemoDevice 멤버

        string IMnemoDevice.DeviceName
        {
            // This returns the same text as O_ID.
            get { return "O"; }
        }

        IMnemoDeviceControl IMnemoDevice.DeviceControl
        {
            // Each read builds a new control, and that control carries its own hosted panel.
            get { return new ODeviceControl(); }
        }

        #endregion

        #region IMnemoDeviceControl 멤버

        private MnemoConnector[] _connectors;
        MnemoConnector[] IMnemoDeviceControl.Connectors
        {
            // The property returns an empty array, created once and cached, so callers that loop
            // over connectors find none instead of getting null.
            get { return this._connectors ?? (this._connectors = new MnemoConnector[0]); }
        }

        #endregion

        #region IContainerMnemoDevice 멤버

        ChannelPanel IContainerMnemoDevice.Panel
        {
            // The panel is read through _hostedPanel on each access, so every ODeviceControl
            // exposes the ChannelPanel of its own hosted element.
            get { return this._hostedPanel.Panel; }
        }

        #endregion
    }
}
