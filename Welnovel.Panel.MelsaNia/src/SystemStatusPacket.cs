/*
 * Decodes a status packet with fixed M, P and C header bytes into six properties. These are an
 * overall Status byte, front, back and aux detector status bytes, and two 32-bit values, D1 and
 * D2. Serialize is explicitly implemented and walks the fields in that order for both reading and
 * writing. After a read it raises Updated once. Status is the one property whose setter bypasses
 * SetProperty and notifies on every assignment.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    class SystemStatusPacket : NotifyPropertyChanged, IPacket, IBinarySerializable
    {
        private const byte M = 0x72;
        private const byte P = 0x00;
        private const byte C = 0x80;

        #region Field
        private byte _status, _frontDetectorStatus, _backDetectorStatus, _auxDetectorStatus;
        private uint _d1, _d2;

        /// <summary>
        /// These are public name strings used in notifications. StatusPropertyName goes to
        /// RaisePropertyChanged, and the rest go to SetProperty.
        /// </summary>
        public string StatusPropertyName = "Status";
        public string FrontDetectorStatusPropertyName = "FrontDetectorStatus";
        public string BackDetectorStatusPropertyName = "BackDetectorStatus";
        public string AuxDetectorStatusPropertyName = "AuxDetectorStatus";
        public string D1PropertyName = "D1";
        public string D2PropertyName = "D2";
        #endregion //Field

        #region Event
        public event EventHandler Updated;
        #endregion //Event


        #region IPacket
        byte IPacket.M { get { return M;} }
        byte IPacket.P { get { return P;} }
        byte IPacket.C { get { return C;} }
        byte IPacket.MaxLength
        {
            get { return this.Length(); }
        }
        #endregion


        #region IBinarySerializable
        /// <summary>
        /// This explicit implementation is reachable only through IBinarySerializable.
        /// </summary>
        void IBinarySerializable.Serialize(Wrapper wrapper)
        {
            #region Status
            // Status comes first, followed by the front, back and aux detector bytes, in that
            // order on the wire.
            wrapper.AsByte(() => { return Status; }, (b) => { Status = b; });
            #endregion //Status
            #region FrontDetectorStatus
            wrapper.AsByte(() => { return FrontDetectorStatus; }, (b) => { FrontDetectorStatus = b; });
            #endregion //FrontDetectorStatus
            #region BackDetectorStatus
            wrapper.AsByte(() => { return BackDetectorStatus; }, (b) => { BackDetectorStatus = b; });
            #endregion //BackDetectorStatus
            #region AuxDetectorStatus
            wrapper.AsByte(() => { return AuxDetectorStatus; }, (b) => { AuxDetectorStatus = b; });
            #endregion //AuxDetectorStatus
            #region D1
            // The two 32-bit values close the body after the four status bytes.
            wrapper.AsUInt32(() => { return D1; }, (u) => { D1 = u; });
            #endregion //D1
            #region D2
            wrapper.AsUInt32(() => { return D2; }, (u) => { D2 = u; });
            #endregion //D2

            // Only a ReaderWrapper triggers Updated, after all six properties have been assigned.
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }
        #endregion //IBinarySerializable
		
        public byte Status
        {
            get { return _status; }
            // The setter assigns and calls RaisePropertyChanged with no comparison. Every read of
            // a packet therefore reports Status to listeners, even when the same value arrives
            // again.
            set
            {
                _status = value;
                RaisePropertyChanged(StatusPropertyName);
            }
        }

        public byte FrontDetectorStatus
        {
            get { return _frontDetectorStatus; }
            set { SetProperty(ref _frontDetectorStatus, value, FrontDetectorStatusPropertyName); }
        }

        public byte BackDetectorStatus
        {
            get { return _backDetectorStatus; }
            set { SetProperty(ref _backDetectorStatus, value, BackDetectorStatusPropertyName); }
        }

        public byte AuxDetectorStatus
        {
            get { return _auxDetectorStatus; }
            set { SetProperty(ref _auxDetectorStatus, value, AuxDetectorStatusPropertyName); }
        }

        public uint D1
        {
            get { return _d1; }
            set { SetProperty(ref _d1, value, D1PropertyName); }
        }

        public uint D2
        {
            get { return _d2; }
            set { SetProperty(ref _d2, value, D2PropertyName); }
        }

        protected virtual void RaiseUpdated()
        {
            // The local copy of the handler guards against an unsubscribe between the null check
            // and the call.
            var handler = this.Updated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

    }
}
