/*
 * Analog-output-only connection through the MXIO E1K_AO calls: it reads and sets a channel's
 * range, active status and raw output value, storing each return code in LastResult. E12 offers
 * the same analog output calls. Here the instance itself is the lock, and with no try/catch
 * blocks, library exceptions reach the caller.
 */
namespace Welnovel.AnalogTransmitter
{
    using Welnovel.AnalogTransmitter.Connection;
    using Welnovel.Converter.Logger;

    using MOXA_CSharp_MXIO;

    public class E1241 : MxioConnection
    {
        public E1241()
        {
            // The library is initialised per instance, before any connection exists; the init
            // result is the first value of LastResult.
            LastResult = MXIO_CS.MXEIO_Init();
        }

        public int GetChannelRange(int channelIndex)
        {
            if (!IsConnected)
            {
                return 0;
            }
            // Locks on the instance, so outside code that locks the same object also waits on
            // these calls.
            lock (this)
            {
                var values = new ushort[1];
                LastResult = MXIO_CS.E1K_AO_GetRanges(ConnectionHandle, (byte)channelIndex, 1, values);

                // Returned as read, whatever LastResult holds; 0 if the buffer was left untouched.
                return values[0];
            }
        }

        public void SetChannelRange(int channelIndex, int range)
        {
            if (!IsConnected)
            {
                return;
            }
            lock (this)
            {
                LastResult = MXIO_CS.E1K_AO_SetRanges(ConnectionHandle, (byte)channelIndex, 1, new[] { (ushort)range });
            }
        }

        public bool GetChannelIsActive(int channelIndex)
        {
            if (!IsConnected)
            {
                return false;
            }
            var values = new ushort[1];
            lock (this)
            {
                LastResult = MXIO_CS.E1K_AO_GetChannelStatuses(ConnectionHandle, (byte)channelIndex, 1, values);

                return values[0] > 0;
            }
        }

        public void SetChannelIsActive(int channelIndex, bool isActive)
        {
            if (!IsConnected)
            {
                return;
            }
            // Logged before the lock, so the line appears even if the write then waits or fails.
            EventsLogger.Info(this, string.Format("Set Channel-{0} Activity-{1}", channelIndex, isActive));
            lock (this)
            {
                LastResult = MXIO_CS.E1K_AO_SetChannelStatuses(ConnectionHandle, (byte)channelIndex, 1, new[] { (ushort)(isActive ? 1 : 0) });
            }
        }

        public void SetValue(int channelIndex, ushort value)
        {
            // Callers such as OutputChannel.WriteValue check IsConnected first; this method calls
            // the library regardless.
            lock (this)
            {
                LastResult = MXIO_CS.E1K_AO_WriteRaws(ConnectionHandle, (byte)channelIndex, 1, new[] { value });
            }
        }

        public ushort GetValue(int channelIndex)
        {
            var values = new ushort[1];

            lock (this)
            {
                LastResult = MXIO_CS.E1K_AO_ReadRaws(ConnectionHandle, (byte)channelIndex, 1, values);
            }

            return values[0];
        }

        protected override void OnConnected()
        {
        }
    }
}
