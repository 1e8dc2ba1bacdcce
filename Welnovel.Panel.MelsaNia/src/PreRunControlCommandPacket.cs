/*
 * Carries a pre-run control command as three unsigned 32-bit values, StartPreRun, D1 and D2, under
 * fixed M, P and C header bytes. Serialize fills the properties from a reader, or hands them to a
 * writer, in that order. The class has no Updated event, so after a read the only notifications
 * come from the property setters.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    class PreRunControlCommandPacket : NotifyPropertyChanged, IPacket, IBinarySerializable
    {
        private const byte M = 0x72;
        private const byte P = 0x00;
        private const byte C = 0x30;

        #region Field
        private uint _startPreRun, _d1, _d2;

        /// <summary>
        /// These are public name strings passed to SetProperty. Editing one changes the name that
        /// bindings are told about.
        /// </summary>
        public string StartPreRunPropertyName = "StartPreRun";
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
        /// This explicit implementation is reachable only through IBinarySerializable. The three
        /// calls are the whole body, and their order is the byte order.
        /// </summary>
        void IBinarySerializable.Serialize(Wrapper wrapper)
        {
            #region StartPreRun
            // StartPreRun occupies the first 32-bit slot. D1 and D2 follow.
            wrapper.AsUInt32(() => { return StartPreRun; }, (u) => { StartPreRun = u; });
            #endregion //StartPreRun
            #region D1
            wrapper.AsUInt32(() => { return D1; }, (u) => { D1 = u; });
            #endregion //D1
            #region D2
            wrapper.AsUInt32(() => { return D2; }, (u) => { D2 = u; });
            #endregion //D2
        }
        #endregion //IBinarySerializable

        /// <summary>
        /// Like the others, it goes through SetProperty with its public name field, so renaming
        /// StartPreRunPropertyName changes what listeners see.
        /// </summary>
        public uint StartPreRun
        {
            get { return _startPreRun; }
            set { SetProperty(ref _startPreRun, value, StartPreRunPropertyName); }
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

    }
}
