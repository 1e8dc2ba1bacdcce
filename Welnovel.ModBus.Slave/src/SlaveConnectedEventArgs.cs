/*
 * Event data whose RegisterAutomatically flag starts as true and can be changed by any handler.
 */
namespace Welnovel.ModBus.Slave
{
    using System;

    public class SlaveConnectedEventArgs : EventArgs
    {
        private bool _registerAutomatically = true;

        public bool RegisterAutomatically
        {
            get => _registerAutomatically;
            set => _registerAutomatically = value;
        }
    }
}
