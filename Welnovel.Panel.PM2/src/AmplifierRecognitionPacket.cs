/*
 * Describes fifteen amplifier detectors, each with a physical address and a byte that packs a
 * four-bit number with a four-bit type. Serialize moves addresses and packed types as blocks:
 * detectors 0 to 7 in every frame, detectors 8 to 14 only in a longer frame. GetAddresses and
 * GetTypes build the outgoing blocks, and SetAddresses and SetTypes write incoming blocks back
 * into the existing Detector objects. Updated is then raised for a ReaderWrapper.
 */
namespace Welnovel.Panel.PM2
{
    using System;
    using System.Collections.Generic;

    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    public class AmplifierRecognitionPacket : NotifyPropertyChanged, IPacket<byte>
    {
        private const byte Id = 0x58;

        private readonly Detector[] _detectors = new Detector[15];

        /// <summary>
        /// Each slot gets a Detector whose Index equals its array position, so the set methods
        /// never meet a null entry.
        /// </summary>
        public AmplifierRecognitionPacket()
        {
            for (var i = 0; i < this._detectors.Length; i++)
            {
                this._detectors[i] = new Detector {Index = (byte) i};
            }
        }

        public Detector[] Detectorrs
        {
            get { return this._detectors; }
        }

        #region IPacket

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        private static readonly byte MaxLength = new Lazy<byte>(() => new AmplifierRecognitionPacket().Length()).Value;

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion

        #region IBinarySerializable

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsBytes(8, 
                () => this.GetAddresses(0, 7), 
                bytes => this.SetAddresses(bytes, 0, 7));
            wrapper.AsBytes(8,
                () => this.GetTypes(0, 7), 
                bytes => this.SetTypes(bytes, 0, 7));
            // Frames larger than 18 carry a second group of seven addresses and seven types for
            // detectors 8 to 14; in shorter frames those setters are never called, so the
            // detectors keep their previous values.
            if (wrapper.Size > 18)
            {
                wrapper.AsBytes(7,
                    () => this.GetAddresses(8, 14),
                    bytes => this.SetAddresses(bytes, 8, 14));
                wrapper.AsBytes(7, 
                    () => this.GetTypes(8, 14), 
                    bytes => this.SetTypes(bytes, 8, 14));
            }

            if (wrapper is ReaderWrapper)
            {
                PacketHelper.RaiseUpdated(this.Updated, this);
            }
        }

        #endregion

        public event EventHandler Updated;

        /// <summary>
        /// Copies bytes[0..to-from] into detectors from..to; bytes must hold at least to-from+1
        /// entries or the indexing throws.
        /// </summary>
        private void SetAddresses(byte[] bytes, int from, int to)
        {
            for (var i = from; i <= to; i++)
            {
                this._detectors[i].PhysicalAddress = bytes[i - from];
            }
        }

        private byte[] GetAddresses(int from, int to)
        {
            var list = new List<byte>();
            for (var i = from; i <= to; i++)
            {
                list.Add(this._detectors[i].PhysicalAddress);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Splits each byte into a high nibble for Number and a low nibble for Type, so 0x23 gives
        /// Number 2 and Type value 3.
        /// </summary>
        private void SetTypes(byte[] bytes, int from, int to)
        {
            for (var i = from; i <= to; i++)
            {
                var b = bytes[i - from];
                var detector = this._detectors[i];
                detector.Number = (byte) (b >> 4);
                detector.Type = (AmplifierDetectors) (b & 0x0F);
            }
        }

        /// <summary>
        /// Reverses SetTypes; only the low four bits of Number remain after the byte cast, so
        /// Number 2 with Type value 3 yields 0x23.
        /// </summary>
        private byte[] GetTypes(int from, int to)
        {
            var list = new List<byte>();
            for (var i = from; i <= to; i++)
            {
                list.Add((byte) ((this._detectors[i].Number << 4) | (byte) this._detectors[i].Type));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Bindable view of one detector: Index is its slot, while Number, Type and PhysicalAddress
        /// come from the frame.
        /// </summary>
        public class Detector : NotifyPropertyChanged
        {
            private byte _number;
            private byte _index;
            private AmplifierDetectors _type = AmplifierDetectors.None;
            private byte _physicalAddress;

            public AmplifierDetectors Type
            {
                get { return _type; }
                set { this.SetProperty(ref _type, value); }
            }

            public byte Number
            {
                get { return _number; }
                // Changing Number raises a change notification for Number.
                set { this.SetProperty(ref _number, value);}
            }

            public byte Index
            {
                get { return _index; }
                set { this.SetProperty(ref _index, value); }
            }

            public byte PhysicalAddress
            {
                get { return _physicalAddress; }
                set { this.SetProperty(ref _physicalAddress, value); }
            }
        }
    }
}
