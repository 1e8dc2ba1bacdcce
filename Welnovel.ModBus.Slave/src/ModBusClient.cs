/*
 * Declares the handler signature for events carrying a SlaveClient and SlaveConnectedEventArgs.
 */
using Welnovel.ModBus.Slave.Helpers;

namespace Welnovel.ModBus.Slave
{
    public delegate void SlaveConnectedEventHandler(SlaveClient sender, SlaveConnectedEventArgs e);
}
