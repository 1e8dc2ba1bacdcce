/*
 * Wraps a connection to a device reached through the MXIO library's E1K calls, giving per-channel
 * reads and writes for digital outputs and inputs, for analog output ranges, statuses and raw
 * values, and for analog input ranges, statuses and values. Every call goes through the inherited
 * ConnectionHandle and stores the library's return code in LastResult, and a private lock makes
 * calls on one instance run one at a time. Most methods return a neutral result (false, 0 or no
 * write) when IsConnected is false. The digital methods also catch and log exceptions instead of
 * throwing. Channel counts come from callbacks passed to the constructor, so the owner decides how
 * many inputs a bulk poll reads.
 */
namespace Welnovel.AnalogTransmitter
{
    using System;

    using Welnovel.AnalogTransmitter.Connection;
    using Welnovel.Converter.Logger;

    using MOXA_CSharp_MXIO;

    public class E12 : MxioConnection
    {
        /// <summary>
        /// Supplies the number of digital inputs that GetDigitalInputSatus reads; the constructor
        /// may replace it.
        /// </summary>
        private readonly Func<byte> _diCountGetter = () => 0;

        private readonly Func<byte> _doCountGetter = () => 0;

        private readonly Func<byte> _aiCountGetter = () => 0;

        private readonly Func<byte> _aoCountGetter = () => 0;

        /// <summary>
        /// Guards ConnectionHandle and LastResult so that one thread's call, and the code it
        /// stores, are not interleaved with another thread's call on the same instance.
        /// </summary>
        private readonly object _sync = new object();

        /// <summary>
        /// Protected internal, so instances come from this assembly or from subclasses; the two
        /// analog callbacks are optional.
        /// </summary>
        protected internal E12(Func<byte> diCountGetter, Func<byte> doCoungGetter, Func<byte> aiCountGetter = null, Func<byte> aoCountGetter = null)
        {
            // The null-coalescing keeps the zero-returning default when null is passed, so later
            // Invoke calls never meet a null delegate.
            _diCountGetter = diCountGetter ?? _diCountGetter;
            _doCountGetter = doCoungGetter ?? _doCountGetter;
            _aiCountGetter = aiCountGetter ?? _aiCountGetter;
            _aoCountGetter = aoCountGetter ?? _aoCountGetter;
        }

        public void SetDigitalChannelState(int channelIndex, bool isOn)
        {
            if (!IsConnected)
            {
                return;
            }

            lock (_sync)
            {
                try
                {
                    // Count 1 with value 1 or 0 turns just this channel on or off; the byte cast
                    // wraps, so index 256 addresses channel 0.
                    LastResult = MXIO_CS.E1K_DO_Writes(ConnectionHandle, (byte)channelIndex, (byte)1, (uint)(isOn ? 1 : 0));
                }
                catch (Exception e)
                {
                    // Failures are logged and swallowed; if the call threw, LastResult keeps its
                    // earlier value.
                    EventsLogger.Error(this, e, "{E05901AD-0AFE-42AA-9C2A-C056781398B9}");
                }
            }
        }

        public void SetDigitalChannelPowerOnValue(int channelIndex, bool isOn)
        {
            if (!IsConnected)
            {
                return;
            }

            lock (_sync)
            {
                try
                {
                    // Same one-channel form as SetDigitalChannelState, sent through
                    // E1K_DO_SetPowerOnValues instead.
                    LastResult = MXIO_CS.E1K_DO_SetPowerOnValues(ConnectionHandle, (byte)channelIndex, (byte)1, (uint)(isOn ? 1 : 0));
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{0B26AF3C-CB99-4133-A443-446059454A77}");
                }
            }
        }

        public bool GetDigitalChannelPowerOnValue(int channelIndex)
        {
            if (!IsConnected)
            {
                return false;
            }

            lock (_sync)
            {
                try
                {
                    var values = new uint[1];
                    // LastResult is not checked here; values[0] starts at 0, so if the library
                    // leaves the buffer untouched the method reports false.
                    LastResult = MXIO_CS.E1K_DO_GetPowerOnValues(ConnectionHandle, (byte)channelIndex, 1, values);

                    return values[0] != 0;
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{BD375A19-002A-4E5D-8E6F-B9D0E5D88F9B}");
                    return false;
                }
            }
        }

        public bool GetDigitalChannelOutState(int channelIndex)
        {
            if (!IsConnected)
            {
                return false;
            }

            lock (_sync)
            {
                try
                {
                    var values = new uint[1];
                    // Any non-zero value means the output is on.
                    LastResult = MXIO_CS.E1K_DO_Reads(ConnectionHandle, (byte)channelIndex, 1, values);

                    return values[0] != 0;
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{86ADB111-2659-400A-9186-617793B305F3}");
                    return false;
                }
            }
        }

        public bool GetDigitalChannelInputState(int channelIndex)
        {
            if (!IsConnected)
            {
                return false;
            }

            lock (_sync)
            {
                try
                {
                    var values = new uint[1];
                    LastResult = MXIO_CS.E1K_DI_Reads(ConnectionHandle, (byte)channelIndex, 1, values);
                    return values[0] != 0;
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{F031B381-16F7-4AF6-ACA1-0160B476BD62}");
                    return false;
                }
            }
        }

        public bool[] GetDigitalInputSatus()
        {
            // The count is taken once per call, so both arrays and the read use the same number
            // even if the callback's answer changes meanwhile.
            byte diCount = _diCountGetter.Invoke();
            var values = new uint[diCount];
            bool[] result = new bool[diCount];
            // Even when disconnected, the caller gets an array of diCount entries, all false, so
            // indexing by channel still works.
            if (!IsConnected)
            {
                return result;
            }

            lock (_sync)
            {
                try
                {
                    // Reads diCount inputs starting at channel 0 in one call.
                    LastResult = MXIO_CS.E1K_DI_Reads(ConnectionHandle, (byte)0, diCount, values);

                    if (LastResult != 0)
                    {
                        // A non-zero code returns the all-false array instead of whatever the
                        // buffer holds.
                        return result;
                    }

                    // Only the first element is used, as a bit mask with bit i holding input i:
                    // with values[0] = 5 (binary 101) and three inputs, the result is true, false,
                    // true.
                    uint bitStates = values[0];
                    for (int i = 0; i < diCount; i++)
                    {
                        // For these small exponents Math.Pow gives 2^i exactly; the test passes
                        // only when that bit is set.
                        int coeff = (int)Math.Pow(2, i);
                        result[i] = (bitStates & coeff) == coeff;
                    }
                }
                catch (Exception e)
                {
                    // After an exception, the array as filled so far is returned, so entries not
                    // yet reached stay false.
                    EventsLogger.Error(this, e, "{D4A2BB49-D678-4C1A-98C4-65397F786D72}");
                }

                return result;
            }
        }

        public int GetAnalogChannelOutRange(int channelIndex)
        {
            if (!IsConnected)
            {
                return 0;
            }

            lock (_sync)
            {
                var values = new ushort[1];
                // No exception is caught here and LastResult is not checked, so library errors
                // reach the caller and a failed read returns the buffer as left (0 if untouched).
                LastResult = MXIO_CS.E1K_AO_GetRanges(ConnectionHandle, (byte)channelIndex, (byte)1, values);

                return values[0];
            }
        }

        public int GetAnalogChannelInputRange(int channelIndex)
        {
            if (!IsConnected)
            {
                return 0;
            }

            lock (_sync)
            {
                var values = new ushort[1];
                LastResult = MXIO_CS.E1K_AI_GetRanges(ConnectionHandle, (byte)channelIndex, (byte)1, values);

                // A failed call reports range 0, the same value as the disconnected case.
                int result = LastResult != 0 ? 0 : values[0];

                return result;
            }
        }

        public void SetAnalogChannelOutRange(int channelIndex, int range)
        {
            if (!IsConnected)
            {
                return;
            }

            lock (_sync)
            {
                // The int is cast to ushort as is; nothing here checks that the device accepts the
                // range.
                LastResult = MXIO_CS.E1K_AO_SetRanges(ConnectionHandle, (byte)channelIndex, 1, new[] { (ushort)range });
            }
        }

        public bool GetAnalogChannelOutIsActive(int channelIndex)
        {
            if (!IsConnected)
            {
                return false;
            }

            var values = new ushort[1];
            lock (_sync)
            {
                LastResult = MXIO_CS.E1K_AO_GetChannelStatuses(ConnectionHandle, (byte)channelIndex, 1, values);

                // Any non-zero status counts as active.
                return values[0] > 0;
            }
        }

        public bool GetAnalogChannelInputIsActive(int channelIndex)
        {
            if (!IsConnected)
            {
                return false;
            }

            var values = new ushort[1];
            lock (_sync)
            {
                LastResult = MXIO_CS.E1K_AI_GetChannelStatuses(ConnectionHandle, (byte)channelIndex, 1, values);

                return values[0] > 0;
            }
        }

        public void SetAnalogChannelOutIsActive(int channelIndex, bool isActive)
        {
            if (!IsConnected)
            {
                return;
            }
            // Logged before the lock is taken, so the line is written even if the write then waits
            // or fails.
            EventsLogger.Info(this, string.Format("Set Channel-{0} Activity-{1}", channelIndex, isActive));
            lock (_sync)
            {
                LastResult = MXIO_CS.E1K_AO_SetChannelStatuses(ConnectionHandle, (byte)channelIndex, 1, new[] { (ushort)(isActive ? 1 : 0) });
            }
        }

        public void SetAnalogChannelInputIsActive(int channelIndex, bool isActive)
        {
            if (!IsConnected)
            {
                return;
            }
            EventsLogger.Info(this, string.Format("Set Channel-{0} Activity-{1}", channelIndex, isActive));
            lock (_sync)
            {
                LastResult = MXIO_CS.E1K_AI_SetChannelStatuses(ConnectionHandle, (byte)channelIndex, 1, new[] { (ushort)(isActive ? 1 : 0) });
            }
        }

        public void SetAnalogOutValue(int channelIndex, ushort value)
        {
            lock (_sync)
            {
                // Writes the raw count unchanged, inside the same lock as the other calls.
                LastResult = MXIO_CS.E1K_AO_WriteRaws(ConnectionHandle, (byte)channelIndex, 1, new[] { value });
            }
        }

        public ushort GetAnalogOutValue(int channelIndex)
        {
            var values = new ushort[1];

            lock (_sync)
            {
                LastResult = MXIO_CS.E1K_AO_ReadRaws(ConnectionHandle, (byte)channelIndex, 1, values);
            }

            // The buffer is local to this call, so reading it after the lock is released cannot
            // race with another thread.
            return values[0];
        }

        public double GetAnalogInputValue(int channelIndex)
        {
            var values = new double[1];

            lock (_sync)
            {
                // Analog inputs come back as doubles rather than raw ushort counts.
                LastResult = MXIO_CS.E1K_AI_Reads(ConnectionHandle, (byte)channelIndex, 1, values);
            }

            return values[0];
        }

        /// <summary>
        /// Nothing extra happens here on connection.
        /// </summary>
        protected override void OnConnected()
        {
        }
    }
}
