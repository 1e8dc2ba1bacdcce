/*
 * Base for four-byte sample readings. Serialize hands the raw bytes to the subclass's
 * DecodeSample, which passes the first byte to DecodeService and sets Value. Every property change
 * goes through SetProperty.
 */
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    public abstract class Sample : NotifyPropertyChanged, IBinarySerializable
    {
        public void Serialize(Wrapper wrapper)
        {
            // The getter returns null, so this path only fills the sample when reading.
            wrapper.AsBytes(4, () => null, DecodeSample);
        }

        protected abstract void DecodeSample(byte[] value);

        /// <summary>
        /// Splits the service byte into its top five bits for Rrrrr and its low three for Ttt, e.g.
        /// 0xAB gives 21 and 3.
        /// </summary>
        protected void DecodeService(uint value)
        {
            Rrrrr = (byte) (value >> 3);
            Ttt = (byte) (value & 7);
        }

        private double _value;
        private byte _rrrrr;
        private byte _ttt;

        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public byte Rrrrr
        {
            get { return _rrrrr; }
            set { SetProperty(ref _rrrrr, value); }
        }

        public byte Ttt
        {
            get { return _ttt; }
            set { SetProperty(ref _ttt, value); }
        }
    }
}
