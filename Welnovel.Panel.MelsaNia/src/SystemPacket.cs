/*
 * Maps a system settings packet with fixed M, P and C header bytes onto six bindable properties.
 * There are four bytes (PressureUnit, PreRun, B2, B3), then two unsigned 32-bit values, D1 and D2.
 * Serialize is public and handles both directions. A ReaderWrapper makes its setter lambdas assign
 * the properties; any other wrapper makes its getter lambdas supply them. After a read it raises
 * Updated once.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    class SystemPacket : NotifyPropertyChanged, IPacket, IBinarySerializable
    {
        private const byte M = 0x72;
        private const byte P = 0x00;
        private const byte C = 0x28;

        #region Field
        private byte _pressureUnit, _preRun, _b2, _b3;
        private uint _d1, _d2;

        /// <summary>
        /// These are public, writable names used in change notifications through SetProperty.
        /// Bindings receive whatever is stored here.
        /// </summary>
        public string PressureUnitPropertyName = "PressureUnit";
        public string PreRunPropertyName = "PreRun";
        public string B2PropertyName = "B2";
        public string B3PropertyName = "B3";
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


        /// <summary>
        /// Serialize is public. The same six calls read or write, chosen by the wrapper passed in.
        /// </summary>
        public void Serialize(Wrapper wrapper)
        {
            #region PressureUnit
            // PressureUnit is the first body byte and PreRun the second. Both are kept as raw byte
            // codes with no conversion in this class.
            wrapper.AsByte(() => { return PressureUnit; }, (b) => { PressureUnit = b; });
            #endregion //PressureUnit
            #region PreRun
            wrapper.AsByte(() => { return PreRun; }, (b) => { PreRun = b; });
            #endregion //PreRun
            #region B2
            wrapper.AsByte(() => { return B2; }, (b) => { B2 = b; });
            #endregion //B2
            #region B3
            wrapper.AsByte(() => { return B3; }, (b) => { B3 = b; });
            #endregion //B3
            #region D1
            // D1 and D2 follow the four single bytes, in this order.
            wrapper.AsUInt32(() => { return D1; }, (u) => { D1 = u; });
            #endregion //D1
            #region D2
            wrapper.AsUInt32(() => { return D2; }, (u) => { D2 = u; });
            #endregion //D2

            // Updated fires only for reads, after the last field, so handlers see values from one
            // packet.
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        public byte PressureUnit
        {
            get { return _pressureUnit; }
            set { SetProperty(ref _pressureUnit, value, PressureUnitPropertyName); }
        }

        public byte PreRun
        {
            get { return _preRun; }
            set { SetProperty(ref _preRun, value, PreRunPropertyName); }
        }

        public byte B2
        {
            get { return _b2; }
            set { SetProperty(ref _b2, value, B2PropertyName); }
        }

        public byte B3
        {
            get { return _b3; }
            set { SetProperty(ref _b3, value, B3PropertyName); }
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
            // Copying the delegate to a local keeps the null check valid even if a handler is
            // removed concurrently.
            var handler = this.Updated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

    }
}
