/*
 * Transmitter sector packet (id 0xf0): a UInt16 SectorNumber followed by SectorData. The current
 * length of SectorData, 200 bytes by default, sets how many bytes are read or written.
 */
using System;
using System.ComponentModel;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    internal class TransmitterSectorQueryPacket : NotifyPropertyChanged, IPacket<byte>,INotifyPropertyChanged,IBinarySerializable
    {
        private const byte ID = 0xf0;

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsUInt16(() => SectorNumber, obj => SectorNumber = obj);
            wrapper.AsBytes(SectorData.Length, () =>SectorData, bytes => SectorData = bytes);
        }

        public byte Id
        {
            get {  return ID;}
        }

        /// <summary>
        /// Name strings passed to SetProperty so change notifications carry the matching property
        /// names.
        /// </summary>
        public static string SectorNumberPropertyName = "SectorNumber";
        private ushort _SectorNumber;
        public ushort SectorNumber
        {
            get { return _SectorNumber; }
            set
            {
                SetProperty(ref _SectorNumber, value,SectorNumberPropertyName);
            }
        }

        public static string SectorDataPropertyName = "SectorData";
        private byte[] _SectorData = new byte[200];
        public byte[] SectorData
        {
            get { return _SectorData; }
            set
            {
                SetProperty(ref _SectorData, value,SectorDataPropertyName);
            }
        }

        /// <summary>
        /// Computed once from a fresh instance with the 200-byte default, so it stays the same when
        /// SectorData is given another size.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => new TransmitterSectorQueryPacket().Length()).Value;
        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        public event EventHandler Updated;
    }
}
