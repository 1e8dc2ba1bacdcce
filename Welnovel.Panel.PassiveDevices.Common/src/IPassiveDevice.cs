/*
 * A disposable passive device, bound to its data channel by Init.
 */
using System;

namespace Welnovel.Panel.PassiveDevices.Common
{
    public interface IPassiveDevice : IDisposable
    {
        void Init(IPassiveDeviceChannel channel);
    }
}
