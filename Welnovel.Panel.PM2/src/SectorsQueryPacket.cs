/*
 * Variable-length query packet (id 0x3e) carrying a list of UInt16 sector numbers. The caller sets
 * Length, which counts one byte beyond the sector list, so Serialize handles (Length - 1) / 2
 * values; e.g. Length 9 gives 4 sectors. Reading rebuilds Sectors at that size and then raises
 * Updated.
 */
using System;
using System.ComponentModel;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    internal class SectorsQueryPacket : NotifyPropertyChanged, IPacket<byte>,INotifyPropertyChanged,IBinarySerializable,IVariableLengthPacket
    {
        private const byte Id = 0x3e;

        public void Serialize(Wrapper wrapper)
        {
            // Replaces the array when reading or when it is too short, so Length must be set before
            // reading or writing; an odd payload size drops its last byte.
            if (wrapper is ReaderWrapper || Sectors == null || Sectors.Length < _length / 2)
                Sectors = new ushort[_length / 2];
            for (int i = 0; i < _length / 2; i++)
            {
                // Each lambda needs its own copy of the index. Capturing i directly would share
                // the one loop variable, so every accessor would see its final value and index
                // past the array.
                var i1 = i;
                wrapper.AsUInt16(() => Sectors[i1], obj => Sectors[i1] = obj);
                
            }

            if(wrapper is ReaderWrapper) Updated.RaiseUpdated(this);
        }

        byte IPacket<byte>.Id
        {
            get {  return Id;}
        }

        /// <summary>
        /// A fresh instance has _length 0, so this is the size with no sectors.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => ((IBinarySerializable)new SectorsQueryPacket()).Length()).Value;

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        public event EventHandler Updated;
        public int Length
        {
            get { return _length+1; }
            set { _length = value-1; }
        }

        private ushort[] _sectors = new ushort[100];
        public ushort[] Sectors
        {
            get { return _sectors; }
            set
            {
                SetProperty(ref _sectors, value);
            }
        }

        private int _length;
    }
}
