/*
 * Holds one channel's configuration as twelve single-byte fields and moves them through a Wrapper.
 * One Serialize routine serves both directions: each AsByte call pairs a getter with a setter, and
 * when the wrapper is a ReaderWrapper the decoded bytes land in notifying properties and Updated
 * is raised. As an IExtraIdPacket, it can pick the matching instance from a set of packets by
 * peeking at the leading channel byte. Two instances count as equal when their channel numbers
 * match.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class ChannelConfigurationPacket : PacketBase, IExtraIdPacket
    {
        /// <summary>
        /// PacketBase exposes these bytes through IPacket. C 0x40 is what tells this packet apart
        /// from ChannelStatusPacket, which has the same M and P but uses C 0x41.
        /// </summary>
        protected override byte M { get { return 0x72; } }
        protected override byte P { get { return 0x00; } }
        protected override byte C { get { return 0x40; } }

        /// <summary>
        /// Each getter supplies the byte when writing and each setter receives it when reading, so
        /// the call order is the byte layout. Inserting, removing or reordering a call shifts every
        /// later field.
        /// </summary>
        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => (byte)((IsEnabled ? 0x0100 : 0x0000) | ChannelNumber),
                           i =>
                           {
                               // Only the low two bits become the channel number, so an incoming
                               // byte of 0x06 gives ChannelNumber 2.
                               ChannelNumber = i & 0x03;
                               IsEnabled = (i & 0x100) > 0;
                           });
            // The three sync flags share one byte as bits 0, 1 and 2. With channels 1 and 3 set
            // this gives 0x01 | 0x04 = 0x05, and reading 0x05 back sets SyncWithChannel1 and
            // SyncWithChannel3 and clears SyncWithChannel2.
            wrapper.AsByte(() => (byte)((SyncWithChannel1 ? 0x01 : 0x00) |
                                        (SyncWithChannel2 ? 0x02 : 0x00) |
                                        (SyncWithChannel3 ? 0x04 : 0x00)),
                           i =>
                           {
                               SyncWithChannel1 = (i & 0x01) > 0;
                               SyncWithChannel2 = (i & 0x02) > 0;
                               SyncWithChannel3 = (i & 0x04) > 0;
                           });
            // A cast from byte to an enum does not check the value, so a byte with no named
            // AutosamplerPosition member is stored as it is. The same holds for Inlet and
            // DetectorPosition below.
            wrapper.AsByte(() => (byte)AutosamplerPosition,
                           position => AutosamplerPosition = (AutosamplerPosition)position);
            wrapper.AsByte(() => Valve,
                           b => Valve = b);
            wrapper.AsByte(() => (byte)Inlet,
                           b => Inlet = (InletPosition)b);
            wrapper.AsByte(() => Column,
                           b => Column = b);
            wrapper.AsByte(() => (byte)DetectorPosition,
                           b => DetectorPosition = (DetectorPosition)b);
            wrapper.AsByte(() => AuxHeating,
                           b => AuxHeating = b);
            wrapper.AsByte(() => AuxEpc,
                           b => AuxEpc = b);
            // B9, B10 and B11 are stored and written back unchanged, which keeps a read-then-write
            // at the full twelve bytes.
            wrapper.AsByte(() => B9,
                           b => B9 = b);
            wrapper.AsByte(() => B10,
                           b => B10 = b);
            wrapper.AsByte(() => B11,
                           b => B11 = b);

            // Updated fires only on a read, after every field has been assigned, so handlers see
            // the whole packet at once.
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        #region Public Properties

        /// <summary>
        /// Like every other ...PropertyName field here, this is a public, writable instance field
        /// rather than a constant. Its value is the name passed to SetProperty whenever
        /// ChannelNumber is set.
        /// </summary>
        public string ChannelNumberPropertyName = "ChannelNumber";

        /// <summary>
        /// The <see cref="ChannelNumber" /> property's name.
        /// </summary>
        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { SetProperty(ref _channelNumber, value, ChannelNumberPropertyName); }
        }

        public string IsEnabledPropertyName = "IsEnabled";

        /// <summary>
        /// The <see cref="IsEnabled" /> property's name.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value, IsEnabledPropertyName); }
        }

        public string SyncWithChannel1PropertyName = "SyncWithChannel1";

        /// <summary>
        /// The <see cref="SyncWithChannel1" /> property's name.
        /// </summary>
        public bool SyncWithChannel1
        {
            get { return _syncWithChannel1; }
            set { SetProperty(ref _syncWithChannel1, value, SyncWithChannel1PropertyName); }
        }

        public string SyncWithChannel2PropertyName = "SyncWithChannel2";

        /// <summary>
        /// The <see cref="SyncWithChannel2" /> property's name.
        /// </summary>
        public bool SyncWithChannel2
        {
            get { return _syncWithChannel2; }
            set { SetProperty(ref _syncWithChannel2, value, SyncWithChannel2PropertyName); }
        }

        public string SyncWithChannel3PropertyName = "SyncWithChannel3";

        /// <summary>
        /// The <see cref="SyncWithChannel3" /> property's name.
        /// </summary>
        public bool SyncWithChannel3
        {
            get { return _syncWithChannel3; }
            set { SetProperty(ref _syncWithChannel3, value, SyncWithChannel3PropertyName); }
        }

        public string AutosamplerPositionPropertyName = "AutosamplerPosition";

        /// <summary>
        /// The <see cref="AutosamplerPosition" /> property's name.
        /// </summary>
        public AutosamplerPosition AutosamplerPosition
        {
            get { return _autosamplerPosition; }
            set { SetProperty(ref _autosamplerPosition, value, AutosamplerPositionPropertyName); }
        }

        public string ValvePropertyName = "Valve";

        /// <summary>
        /// The <see cref="Valve" /> property's name.
        /// </summary>
        public byte Valve
        {
            get { return _valve; }
            set { SetProperty(ref _valve, value, ValvePropertyName); }
        }

        public string InletPropertyName = "Inlet";

        /// <summary>
        /// The <see cref="Inlet" /> property's name.
        /// </summary>
        public InletPosition Inlet
        {
            get { return _inlet; }
            set { SetProperty(ref _inlet, value, InletPropertyName); }
        }

        public string ColumnPropertyName = "Column";

        /// <summary>
        /// The <see cref="Column" /> property's name.
        /// </summary>
        public byte Column
        {
            get { return _column; }
            set { SetProperty(ref _column, value, ColumnPropertyName); }
        }

        public string DetectorPositionPropertyName = "DetectorPosition";

        /// <summary>
        /// The <see cref="DetectorPosition" /> property's name.
        /// </summary>
        public DetectorPosition DetectorPosition
        {
            get { return _detectorPosition; }
            set { SetProperty(ref _detectorPosition, value, DetectorPositionPropertyName); }
        }

        public string AuxHeatingPropertyName = "AuxHeating";

        /// <summary>
        /// The <see cref="AuxHeating" /> property's name.
        /// </summary>
        public byte AuxHeating
        {
            get { return _auxHeating; }
            set { SetProperty(ref _auxHeating, value, AuxHeatingPropertyName); }
        }

        public string AuxEpcPropertyName = "AuxEpc";

        /// <summary>
        /// The <see cref="AuxEpc" /> property's name.
        /// </summary>
        public byte AuxEpc
        {
            get { return _auxEpc; }
            set { SetProperty(ref _auxEpc, value, AuxEpcPropertyName); }
        }

        public string B9PropertyName = "B9";

        /// <summary>
        /// The <see cref="B9" /> property's name.
        /// </summary>
        public byte B9
        {
            get { return _b9; }
            set { SetProperty(ref _b9, value, B9PropertyName); }
        }

        public string B10PropertyName = "B10";

        /// <summary>
        /// The <see cref="B10" /> property's name.
        /// </summary>
        public byte B10
        {
            get { return _b10; }
            set { SetProperty(ref _b10, value, B10PropertyName); }
        }

        public string B11PropertyName = "B11";

        /// <summary>
        /// The <see cref="B11" /> property's name.
        /// </summary>
        public byte B11
        {
            get { return _b11; }
            set { SetProperty(ref _b11, value, B11PropertyName); }
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// These backing fields are written only through the property setters, so every value
        /// Serialize reads passes through SetProperty.
        /// </summary>
        private int _channelNumber;
        private bool _isEnabled;
        private bool _syncWithChannel1;
        private bool _syncWithChannel2;
        private bool _syncWithChannel3;
        private AutosamplerPosition _autosamplerPosition;
        private byte _valve;
        private InletPosition _inlet;
        private byte _column;
        private DetectorPosition _detectorPosition;
        private byte _auxHeating;
        private byte _auxEpc;
        private byte _b9;
        private byte _b10;
        private byte _b11;

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the first byte as a channel number and returns the first packet of this type in
        /// source whose ChannelNumber equals it, or null when none does.
        /// </summary>
        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            byte channel = 0x00;
            wrapper.AsByte(() => channel, b => channel = b);
            // Back(1) undoes the one-byte read, so this lookup does not consume the channel byte.
            wrapper.Back(1);

            // OfType skips packets of other types, and FirstOrDefault resolves duplicates for one
            // channel to whichever comes first in source.
            return source.OfType<ChannelConfigurationPacket>().FirstOrDefault(p => p.ChannelNumber == channel);
        }

        /// <summary>
        /// Only the channel number counts here. A null or differently typed packet gives false, and
        /// two packets for the same channel are equal even when every other field differs.
        /// </summary>
        public bool IsEqualsWith(IPacket packet)
        {
            var p = packet as ChannelConfigurationPacket;
            if (p == null)
            {
                return false;
            }

            return p.ChannelNumber == ChannelNumber;
        }

        #endregion
    }
}
