/*
 * A passive device that opens its own connection from given connection parameters.
 */
using System;

namespace Welnovel.Panel.PassiveDevices.Common
{
    public interface ISelfConnectedPassiveDevice : IPassiveDevice, IDisposable
    {
        void InitConnection(Welnovel.Panel.Common.ConnectionParameters connectionParameters);
    }
}
