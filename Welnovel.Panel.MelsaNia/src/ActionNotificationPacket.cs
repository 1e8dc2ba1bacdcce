/*
 * Maps one action notification packet onto six bindable properties and back: four byte values,
 * then two unsigned 32-bit values. Serialize describes the layout for both directions. With a
 * ReaderWrapper its setter lambdas fill the properties; otherwise its getter lambdas supply them
 * for output. The call order is therefore the byte order. M and C are constants, but P is the
 * detector code given to the constructor. After a read, Updated fires once, when all six fields
 * have passed through their setters.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    class ActionNotificationPacket : NotifyPropertyChanged, IPacket, IBinarySerializable
    {
        // 1.1.2	C = 0x81
        private const byte M = 0x72;
        private const byte C = 0x81;

        #region Field
        private byte _command, _b1, _b2, _b3;
        private uint _d1, _d2;
        /// <summary>
        /// These are public, writable names that each setter hands to SetProperty. Changing one
        /// changes the property name that listeners receive for that property.
        /// </summary>
        public string CommandPropertyName = "Command";
        public string B1PropertyName = "B1";
        public string B2PropertyName = "B2";
        public string B3PropertyName = "B3";
        public string D1PropertyName = "D1";
        public string D2PropertyName = "D2";
        #endregion //Field

        #region Event
        public event EventHandler Updated;
        #endregion //Event

        /// <summary>
        /// The detector code becomes the packet's P header byte. The private setter keeps it fixed
        /// for the life of the instance.
        /// </summary>
        public ActionNotificationPacket(byte detectorCode)
        {
            P = detectorCode;
        }

        #region IPacket
        byte IPacket.M { get { return M;} }
        protected byte P { get; private set; }
        byte IPacket.P { get { return P;} }
        byte IPacket.C { get { return C;} }
        /// <summary>
        /// This is computed through the Length helper on each read rather than held as a constant.
        /// </summary>
        byte IPacket.MaxLength
        {
            get { return this.Length(); }
        }
        #endregion


        #region IBinarySerializable
        public void Serialize(Wrapper wrapper)
        {
            #region Command
            // Command is the first byte of the body and D2 the last. Reordering these calls moves
            // values to different bytes on the wire.
            wrapper.AsByte(() => { return Command; }, (b) => { Command = b; });
            #endregion //Command
            #region B1
            wrapper.AsByte(() => { return B1; }, (b) => { B1 = b; });
            #endregion //B1
            #region B2
            wrapper.AsByte(() => { return B2; }, (b) => { B2 = b; });
            #endregion //B2
            #region B3
            wrapper.AsByte(() => { return B3; }, (b) => { B3 = b; });
            #endregion //B3
            #region D1
            wrapper.AsUInt32(() => { return D1; }, (u) => { D1 = u; });
            #endregion //D1
            #region D2
            wrapper.AsUInt32(() => { return D2; }, (u) => { D2 = u; });
            #endregion //D2

            // Updated fires only on reads, and only after the last field, so handlers see a
            // complete packet. Writing leaves listeners untouched.
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }
        #endregion //IBinarySerializable

        public byte Command
        {
            get { return _command; }
            set { SetProperty(ref _command, value, CommandPropertyName); }
        }

        public byte B1
        {
            get { return _b1; }
            set { SetProperty(ref _b1, value, B1PropertyName); }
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
            // The delegate is copied to a local first. A handler removed on another thread between
            // the null check and the call then cannot turn into a null invocation.
            var handler = this.Updated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

    }
}
