/*
 * Wraps one ASOldChannel created in the constructor and forwards bytes both ways. Whatever is sent
 * through Channel surfaces as this object's DataSend event, and bytes given to OnDataReceived go
 * to the channel, which raises its DataReceived. Master always returns null.
 */
using System;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Periphery.ASService
{
    public class ASOldCommunication : IPeripheralCommunication
    {
        private ASOldChannel _channel;

        public ASOldCommunication()
        {
            _channel = new ASOldChannel();
            // This subscription is the only link from the channel's outgoing bytes to this
            // object's DataSend event.
            _channel.DataSend += _channel_DataSend;
        }

        void _channel_DataSend(byte[] obj)
        {
            if (DataSend != null)
                DataSend(obj);
        }

        public IPeripheralChannel Channel
        {
            get { return _channel; }
        }

        public IPeripheralMaster Master
        {
            get { return null; }
        }

        public void OnDataReceived(byte[] data)
        {
            // Inbound bytes reach the channel's DataReceived subscribers, not this object's
            // events.
            _channel.OnDataReceived(data);
        }

        public event Action<byte[]> DataSend;
    }
}
