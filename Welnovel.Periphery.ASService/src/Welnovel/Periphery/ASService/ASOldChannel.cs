/*
 * Relays raw bytes without transforming them: SendData raises DataSend and OnDataReceived raises
 * DataReceived, each only when a handler is attached. IsConnected always returns true, and Name
 * always returns the same fixed string.
 */
using System;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Periphery.ASService
{
    public class ASOldChannel : IPeripheralChannel
    {
        public event Action<byte[]> DataReceived;
        public event Action<byte[]> DataSend;

        public void SendData(byte[] data)
        {
            // With no subscriber attached, the bytes are dropped without any error.
            if (DataSend != null)
                DataSend(data);
        }

        public void OnDataReceived(byte[] data)
        {
            // As with SendData, incoming bytes are discarded when nothing listens.
            if (DataReceived != null)
                DataReceived(data);
        }

        public bool IsConnected
        {
            get { return true; }
        }

        public string Name
        {
            get { return "Mulder"; }
        }

        public event Action<IPeripheralChannel, bool> ConnectedStateChanged;

        public IPeripheralPlugin Owner { get; private set; }

        public void Reset()
        {
        }
    }
}
