/*
 * Carries a method-store request with fixed M, P and C header bytes. The body holds four bytes
 * (SendDataToTheMethod, MethodNo, B2, B3) and then two unsigned 32-bit values, D1 and D2.
 * Serialize is public and serves both directions. Its ordered calls define the layout, and with a
 * ReaderWrapper it raises Updated once all six values are set. The property name strings are
 * public fields, so bindings depend on their current values.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    class SystemMethodStore : NotifyPropertyChanged, IPacket, IBinarySerializable
    {
        private const byte M = 0x72;
        private const byte P = 0x00;
        private const byte C = 0x29;

        #region Field
        private byte _sendDataToTheMethod, _methodNo, _b2, _b3;
        private uint _d1, _d2;

        /// <summary>
        /// Each setter passes one of these strings to SetProperty. Changing one changes the name
        /// that listeners receive.
        /// </summary>
        public string SendDataToTheMethodPropertyName = "SendDataToTheMethod";
        public string MethodNoPropertyName = "MethodNo";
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
        /// Serialize is public rather than explicit, so it can be called on the class directly as
        /// well as through IBinarySerializable.
        /// </summary>
        public void Serialize(Wrapper wrapper)
        {
            #region SendDataToTheMethod
            // SendDataToTheMethod must stay first and MethodNo second. Swapping the calls would
            // swap their meaning on the wire.
            wrapper.AsByte(() => { return SendDataToTheMethod; }, (b) => { SendDataToTheMethod = b; });
            #endregion //SendDataToTheMethod
            #region MethodNo
            wrapper.AsByte(() => { return MethodNo; }, (b) => { MethodNo = b; });
            #endregion //MethodNo
            #region B2
            wrapper.AsByte(() => { return B2; }, (b) => { B2 = b; });
            #endregion //B2
            #region B3
            wrapper.AsByte(() => { return B3; }, (b) => { B3 = b; });
            #endregion //B3
            #region D1
            // The lambda parameter is named b, but here it carries a uint, matching the D1 and D2
            // property types.
            wrapper.AsUInt32(() => { return D1; }, (b) => { D1 = b; });
            #endregion //D1
            #region D2
            wrapper.AsUInt32(() => { return D2; }, (b) => { D2 = b; });
            #endregion //D2

            // Updated waits until D2, the last field, is assigned, and fires only when reading.
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }


        public byte SendDataToTheMethod
        {
            get { return _sendDataToTheMethod; }
            set { SetProperty(ref _sendDataToTheMethod, value, SendDataToTheMethodPropertyName); }
        }

        public byte MethodNo
        {
            get { return _methodNo; }
            set { SetProperty(ref _methodNo, value, MethodNoPropertyName); }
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
            // The handler is taken into a local first so a concurrent unsubscribe cannot null it
            // between check and call.
            var handler = this.Updated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

    }
}
