/*
 * Describes the sampler's status frame and decodes its fields. In the state byte, the top bit
 * means busy and the low seven bits hold the state code. In the error byte, the low seven bits
 * hold the error code and a set top bit marks the error as not blocking. The utility byte carries
 * the chromatograph-ready flag and the pause flag. The frame's SetOld override records IsOldCadr.
 */
using System;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASHS
{
    public class HSStateCadr : Cadr
    {
        public HSStateCadr()
        {
            Add(new ByteParameter(HSState.Id));
            Add(new ByteParameter(HSState.State));
            Add(new ByteParameter(HSState.ErrorCode));
            Add(new ByteParameter(HSState.Utility));
            Add(new ByteParameter(HSState.SyrTypeHolder));

            Add(new ShortDoubleParameter(HSState.ShakerFrequency, 10));
            Add(new ShortDoubleParameter(HSState.ThermostatTemp, 10));
            Add(new ShortDoubleParameter(HSState.SyrTemp, 10));
            Add(new ShortDoubleParameter(HSState.NeedleTemp, 10));
            Add(new ShortDoubleParameter(HSState.TrayTemp, 10));

            Add(new UShortParameter(HSState.Crc));

            CreateWorkArray();
        }

        public Boolean IsBusy
        {
            // Busy means the top bit is set. For example, 0x85 is busy with State 5.
            get { return (byte) Find(HSState.State).ObjectValue > 0x7f; }
        }

        public Byte State
        {
            get { return (byte) ((byte)Find(HSState.State).ObjectValue & 0x7f); }
        }

        /// <summary>
        /// Bit 1 (0x02) of the utility byte.
        /// </summary>
        public Boolean PauseFlag
        {
            get { return (GetByte(HSState.Utility) & 0x02) != 0;}
        }

        public Boolean IsOldCadr
        {
            get;
            private set;
        }

        public override void SetOld(bool value)
        {
            IsOldCadr = value;
        }

        public HSError Error
        {
            // The top bit is stripped, so 0x83 and 0x03 both map to error 3.
            get { return (HSError)(GetByte(HSState.ErrorCode) & 0x7F); }
        }

        public Boolean IsBlockingError
        {
            get
            {
                var errorCode = GetByte(HSState.ErrorCode);
                // Only codes 1..0x7F block. For example, 0x03 blocks, while 0x83 and 0 do not.
                return errorCode < 0x80 && errorCode > 0;
            }
        }

        public Boolean ChromatographReady
        {
            // Bit 0 (0x01) of the utility byte.
            get { return (GetByte(HSState.Utility) & 0x01) != 0;}
        }

        public Byte SyringeTypeHolder
        {
            // Keeps only the low four bits of the holder byte.
            get { return (byte) ((byte) Find(HSState.SyrTypeHolder).ObjectValue & 0x0F); }
        }

        public Double SyringeTemp
        {
            get { return (double) Find(HSState.SyrTemp).ObjectValue; }
        }

        public Double ThermostatTemp
        {
            get { return (double) Find(HSState.ThermostatTemp).ObjectValue; }
        }

        public Double NeedleTemp
        {
            get { return (double) Find(HSState.NeedleTemp).ObjectValue; }
        }

        public Double ShakerFrequency
        {
            get { return (double) Find(HSState.ShakerFrequency).ObjectValue; }
        }

        /// <summary>
        /// Read through GetDouble, while the other temperatures unbox ObjectValue directly.
        /// </summary>
        public Double TrayTemp
        {
            get { return GetDouble(HSState.TrayTemp); }
        }

        public String ToLogString()
        {
            // Undefinded is printed as "-", followed by the numeric code in parentheses.
            return string.Format(@"IsBusy={0}; State={1}; Error={2}({3}).", IsBusy, State, Error == HSError.Undefinded ? "-" : Error.ToString(), (byte)Error);
        }
    }
}
