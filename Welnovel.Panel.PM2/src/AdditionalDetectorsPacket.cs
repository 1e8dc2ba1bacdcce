/*
 * Maps the 0x5C packet onto two voltage readings and two power flags, the flags packed into one
 * byte. Serialize uses the same getter/setter pairs for both directions, and raises Updated only
 * after a ReaderWrapper has filled the arrays.
 */
namespace Welnovel.Panel.PM2
{
    using System;

    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    public class AdditionalDetectorsPacket : NotifyPropertyChanged, IPacket<byte>
    {
        private const byte Id = 0x5C;

        private readonly double[] _hidsVoltage = new double[2];
        private readonly bool[] _hidsPower = new bool[2];

        public void Serialize(Wrapper wrapper)
        {
            // Voltages travel as tenths: 12.3 is sent as 123, and a received 123 becomes 12.3.
            wrapper.AsUInt16(() => this.HidsVoltage[0] * 10, d => this.HidsVoltage[0] = (double) d/10);
            wrapper.AsUInt16(() => this.HidsVoltage[1] * 10, d => this.HidsVoltage[1] = (double)d / 10);
            // Bit 1 carries HidsPower[0] and bit 0 carries HidsPower[1], so both on gives 3 and
            // only the first gives 2.
            wrapper.AsByte(
                () => (this.HidsPower[0] ? 1 << 1 : 0) | (this.HidsPower[1] ? 1 : 0), 
                i => { this.HidsPower[0] = (i & (1 << 1)) == (1 << 1);
                    this.HidsPower[1] = (i & (1 << 0)) == (1 << 0);
                });

            if (wrapper is ReaderWrapper)
            {
                PacketHelper.RaiseUpdated(this.Updated, this);
            }
        }

        public event EventHandler Updated;

        /// <summary>
        /// The returned array is the packet's own storage, so callers edit it in place.
        /// </summary>
        public double[] HidsVoltage
        {
            get { return this._hidsVoltage; }
        }

        public bool[] HidsPower
        {
            get { return this._hidsPower; }
        }

        #region IPacket

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        private static readonly byte MaxLength = new Lazy<byte>(() => new AdditionalDetectorsPacket().Length()).Value;

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion
    }
}
