/*
 * Wraps a send callback for a debug link. SendMethod prefixes the payload with byte 3, sends it
 * and blocks up to 20 seconds until an incoming state frame reports busy. SendData passes bytes
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.ASHS;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASAN
{
    public class ANDebugConnection: BasePropertyChanged, IDisposable
    {
        readonly Action<byte[]> _sendData;
        private readonly HSStateCadr _sc = new HSStateCadr();
        readonly ManualResetEvent _event = new ManualResetEvent(true);

        public ANDebugConnection(Action<byte[]> send)
        {
            _sendData = send;
        }

        public bool SendMethod(IEnumerable<byte> ar)
        {
            var bytes = new List<byte> {3};
            bytes.AddRange(ar);
            _event.Reset();
            _sendData(bytes.ToArray());
            // Returns false on timeout. The event is reset before sending, so only a frame that
            // arrives afterwards can release the wait.
            return _event.WaitOne(20000);
        }

        public void SendData(IEnumerable<byte> ar)
        {
            _sendData(ar.ToArray());
        }

        public void ConnectionCheckCadr(byte[] cadr)
        {
            lock(this)
            {
                _sc.GetDataFrom(cadr);
                if (_sc.IsBusy)
                    _event.Set();
            }
        }

        public void Dispose()
        {
        }
    }
}
