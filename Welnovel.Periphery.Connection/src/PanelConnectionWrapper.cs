using System;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Periphery.Connection
{
    /// <summary>
    /// Обработчик пакетов. Заворачивает и разворачивает байты C0, C1.
    /// </summary>
    public class PanelConnectionWrapper
    {
        private Action<byte[]> _sendDelegate;
        private byte[] inBuffer = new byte[0];

        public PanelConnectionWrapper(Action<byte[]> sendDelegate)
        {
            _sendDelegate = sendDelegate;
        }

        public event Action<byte[]> OnData;

        /// <summary>
        /// Принимает из сети данные с панели датчиков
        /// </summary>
        /// <param name="data"></param>
        /// <param name="length"></param>
        public void Recive(byte[] data, int length = -1)
        {
            var count = length < 0 ? data.Length : length;
            // Appends the new bytes to the leftover of the previous read so frames split across
            // reads are rebuilt.
            Utils.Copy(data, ref inBuffer, inBuffer.Length, count);
            foreach (var cadr in Utils.GetCadrs(ref inBuffer))
            {
                // Frames with a wrong CRC, including the empty results of malformed frames, are
                // dropped here.
                if (Crc.CheckCrc(cadr))
                    CallOnData(cadr);
            }
        }

        /// <summary>
        /// Упаковывает данные и отправляет
        /// </summary>
        /// <param name="ar"></param>
        public void Send(byte[] ar)
        {
            _sendDelegate(Utils.BuildFinalCadr(ar));
        }

        private void CallOnData(byte[] cadr)
        {
            Action<byte[]> handler = OnData;
            if (handler != null) handler(cadr);
        }
    }
}
