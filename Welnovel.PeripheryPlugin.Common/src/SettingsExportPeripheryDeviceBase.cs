using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Base of the new-generation devices with methods M, sample preparations S and config C: the
    /// settings-export members of <see cref="ISettingsExportSupportDevice"/> do nothing unless a
    /// device overrides them.
    /// </summary>
    public abstract class SettingsExportPeripheryDeviceBase<M, S, C> : PeripheryDeviceBase<C> where C : BaseASConfig
    {
        protected SettingsExportPeripheryDeviceBase(IPeripheralCommunication channel, string deviceId, string name, IPeripheralStorage storage = null)
            : base(channel, deviceId, name, storage)
        {
        }

        public override string GetSettings()
        {
            return null;
        }

        public override void SetSettings(string settings)
        {
        }

        public override void DataFromUI(string data)
        {
        }
    }
}
