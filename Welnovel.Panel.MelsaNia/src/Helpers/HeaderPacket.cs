/*
 * Holds the M, P, C and S bytes that lead each packet and identify its type, and raises change
 * notifications as they are set. One Serialize method reads or writes them in that order,
 * depending on which Wrapper it is given.
 */
using System;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    public class HeaderPacket : NotifyPropertyChanged, IPacket
    {
        /// <summary>
        /// Measured once by serializing a blank header; the four AsByte calls make it 4.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => BinarySerializableExtension.Length(new HeaderPacket())).Value;

        private byte _m;
        private byte _p;
        private byte _c;
        private byte _s;
        private int _length;

        /// <summary>
        /// The order of these calls is the wire layout; reader and writer share it, so reordering
        /// them changes the byte format in both directions.
        /// </summary>
        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => M, b => M = b);
            wrapper.AsByte(() => P, b => P = b);
            wrapper.AsByte(() => C, b => C = b);
            wrapper.AsByte(() => S, b => S = b);
        }

        public byte M
        {
            get { return _m; }
            set { SetProperty(ref _m, value, MPropertyName); }
        }

        public byte P
        {
            get { return _p; }
            set { SetProperty(ref _p, value, PPropertyName); }
        }

        public byte C
        {
            get { return _c; }
            set { SetProperty(ref _c, value, CPropertyName); }
        }

        public byte S
        {
            get { return _s; }
            set { SetProperty(ref _s, value, SPropertyName); }
        }

        byte IPacket.MaxLength => MaxLength;

        public event EventHandler Updated;

        public string MPropertyName = "M";
        public string PPropertyName = "P";
        public string CPropertyName = "C";
        public string SPropertyName = "S";
        public string LengthPropertyName = "Length";
        /// <summary>
        /// Not part of Serialize, so it is neither written nor read with the four header bytes.
        /// </summary>
        public int Length
        {
            get { return _length; }
            set { SetProperty(ref _length, value, LengthPropertyName); }
        }
    }
}
