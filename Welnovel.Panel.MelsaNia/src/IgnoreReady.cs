/*
 * Holds three unsigned 32-bit values, Device, D1 and D2, read from or written to a packet with
 * fixed M, P and C header bytes. The explicitly implemented Serialize walks them in that order, so
 * the order defines the layout. After a read it raises Updated once. Code that wants to serialize
 * it needs an IBinarySerializable reference.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    class IgnoreReady : NotifyPropertyChanged, IPacket, IBinarySerializable
    {
        private const byte M = 0x72;
        private const byte P = 0x00;
        private const byte C = 0x32;

        #region Field
        private uint _device, _d1, _d2;

        /// <summary>
        /// These are public, writable names passed to SetProperty. Bindings receive whatever string
        /// is held here when a value is set.
        /// </summary>
        public string DevicePropertyName = "Device";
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
        public byte MaxLength
        {
            get { return this.Length(); }
        }
        #endregion


        #region IBinarySerializable
        /// <summary>
        /// This explicit implementation is reachable only through IBinarySerializable. Swapping any
        /// two of the three calls swaps which bytes land in which property.
        /// </summary>
        void IBinarySerializable.Serialize(Wrapper wrapper)
        {
            #region Device
            wrapper.AsUInt32(() => { return Device; }, (u) => { Device = u; });
            #endregion //Device
            #region D1
            wrapper.AsUInt32(() => { return D1; }, (u) => { D1 = u; });
            #endregion //D1
            #region D2
            wrapper.AsUInt32(() => { return D2; }, (u) => { D2 = u; });
            #endregion //D2

            // Only a ReaderWrapper triggers Updated, after Device, D1 and D2 are all assigned.
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }
        #endregion //IBinarySerializable

        public uint Device
        {
            get { return _device; }
            set { SetProperty(ref _device, value, DevicePropertyName); }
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
            // The handler is copied to a local before the null check, so an unsubscribe in between
            // cannot cause a null call.
            var handler = this.Updated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

    }
}
