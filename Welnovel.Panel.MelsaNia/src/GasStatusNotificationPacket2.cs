/*
 * Models a gas status notification whose body is three raw status bytes after the channel byte,
 * chosen by channel kind: inlet (plain and NA inlet alike), detector or aux EPC. The bytes are
 * copied as they are, with no scaling and no column-type dependence, so every listed channel gives
 * a 4-byte body. Serialize defines the layout for both reading and writing and raises the update
 * after a read. SelectPacket finds the instance matching a peeked channel byte, so each channel
 * keeps its own instance.
 */
using System;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// GasChannel is the extra key beside P and C; SelectPacket relies on it to route a body to the
    /// instance for that channel.
    /// </summary>
    internal class GasStatusNotificationPacket2 : PacketBase, IExtraIdPacket
    {
        #region Fields
        /// <summary>
        /// The setters below pass these strings to SetProperty, so the name SetProperty receives
        /// for each property comes from these fields.
        /// </summary>
        public string GasChannelPropertyName = "GasChannel";
        public string ColumnPressureStatusPropertyName = "ColumnPressureStatus";
        public string TotalFlowStatusPropertyName = "TotalFlowStatus";
        public string SeptumPurgeStatusPropertyName = "SeptumPurgeStatus";
        public string MakeupFlowStatusPropertyName = "MakeupFlowStatus";
        public string H2FlowStatusPropertyName = "H2FlowStatus";
        public string AirFlowStatusPropertyName = "AirFlowStatus";
        public string AnalyzeColumnPressureStatusPropertyName = "AnalyzeColumnPressureStatus";
        public string AnalyzeColumnFlowStatusPropertyName = "AnalyzeColumnFlowStatus";
        public string PreColumnPressureStatusPropertyName = "PreColumnPressureStatus";
        public string PressureStatusPropertyName = "PressureStatus";
        public string FlowStatusPropertyName = "FlowStatus";
        private GasChannelEx _gasChannel;
        /// <summary>
        /// Each status holds the byte exactly as handled by Serialize; no bit or code inside it is
        /// interpreted in this class.
        /// </summary>
        private byte _columnPressureStatus;
        private byte _totalFlowStatus;
        private byte _septumPurgeStatus;
        private byte _makeupFlowStatus;
        private byte _h2FlowStatus;
        private byte _airFlowStatus;
        private byte _analyzeColumnPressureStatus;
        private byte _analyzeColumnFlowStatus;
        private byte _preColumnPressureStatus;
        private byte _pressureStatus;
        private byte _flowStatus;
        #endregion

        protected override byte P
        {
            get { return 0x08; }
        }

        /// <summary>
        /// Shares P with the other gas status classes and differs from them only in this C value.
        /// </summary>
        protected override byte C
        {
            get { return 0x82; }
        }

        /// <summary>
        /// Each AsByte call gets a getter and a setter, so the same sequence writes or reads. The
        /// channel byte comes first because its value selects which three status bytes follow.
        /// </summary>
        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => (byte) GasChannel, b => GasChannel = (GasChannelEx) b);
            switch (GasChannel)
            {
                // NA inlet channels share the plain inlet layout here, whereas the scaled
                // notification gives them a separate layout, so a change to this branch affects
                // both groups.
                case GasChannelEx.InletColumn1:
                case GasChannelEx.InletColumn2:
                case GasChannelEx.InletColumn3:
                case GasChannelEx.NAInletColumn1:
                case GasChannelEx.NAInletColumn2:
                case GasChannelEx.NAInletColumn3:
                    // Order matters: column pressure, total flow and septum purge status must stay
                    // in this sequence to line up with the bytes.
                    wrapper.AsByte(() => ColumnPressureStatus, b => ColumnPressureStatus = b);
                    wrapper.AsByte(() => TotalFlowStatus, b => TotalFlowStatus = b);
                    wrapper.AsByte(() => SeptumPurgeStatus, b => SeptumPurgeStatus = b);
                    break;
                case GasChannelEx.Detector1:
                case GasChannelEx.Detector2:
                case GasChannelEx.Detector3:
                    // Detector channels put makeup, hydrogen and air flow status in the same three
                    // byte positions the inlet branch uses.
                    wrapper.AsByte(() => MakeupFlowStatus, b => MakeupFlowStatus = b);
                    wrapper.AsByte(() => H2FlowStatus, b => H2FlowStatus = b);
                    wrapper.AsByte(() => AirFlowStatus, b => AirFlowStatus = b);
                    break;
                case GasChannelEx.AuxEPC1:
                case GasChannelEx.AuxEPC2:
                case GasChannelEx.AuxEPC3:
                case GasChannelEx.AuxEPC4:
                    // Aux EPC channels fill the same three positions with analyze-column pressure,
                    // analyze-column flow and pre-column pressure status.
                    wrapper.AsByte(() => AnalyzeColumnPressureStatus, b => AnalyzeColumnPressureStatus = b);
                    wrapper.AsByte(() => AnalyzeColumnFlowStatus, b => AnalyzeColumnFlowStatus = b);
                    wrapper.AsByte(() => PreColumnPressureStatus, b => PreColumnPressureStatus = b);
                    break;
                default:
                    // An unlisted channel throws after GasChannel has already been assigned and
                    // before RaiseUpdated is reached.
                    throw new ArgumentOutOfRangeException();
            }
            // Fires only after a read, once all three status bytes of the branch are set; writing
            // never triggers it.
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        public GasChannelEx GasChannel
        {
            get { return _gasChannel; }
            set { SetProperty(ref _gasChannel, value, GasChannelPropertyName); }
        }

        public byte ColumnPressureStatus
        {
            get { return _columnPressureStatus; }
            set { SetProperty(ref _columnPressureStatus, value, ColumnPressureStatusPropertyName); }
        }

        public byte TotalFlowStatus
        {
            get { return _totalFlowStatus; }
            set { SetProperty(ref _totalFlowStatus, value, TotalFlowStatusPropertyName); }
        }

        public byte SeptumPurgeStatus
        {
            get { return _septumPurgeStatus; }
            set { SetProperty(ref _septumPurgeStatus, value, SeptumPurgeStatusPropertyName); }
        }

        public byte MakeupFlowStatus
        {
            get { return _makeupFlowStatus; }
            set { SetProperty(ref _makeupFlowStatus, value, MakeupFlowStatusPropertyName); }
        }

        public byte H2FlowStatus
        {
            get { return _h2FlowStatus; }
            set { SetProperty(ref _h2FlowStatus, value, H2FlowStatusPropertyName); }
        }

        public byte AirFlowStatus
        {
            get { return _airFlowStatus; }
            set { SetProperty(ref _airFlowStatus, value, AirFlowStatusPropertyName); }
        }

        public byte AnalyzeColumnPressureStatus
        {
            get { return _analyzeColumnPressureStatus; }
            set { SetProperty(ref _analyzeColumnPressureStatus, value, AnalyzeColumnPressureStatusPropertyName); }
        }

        public byte AnalyzeColumnFlowStatus
        {
            get { return _analyzeColumnFlowStatus; }
            set { SetProperty(ref _analyzeColumnFlowStatus, value, AnalyzeColumnFlowStatusPropertyName); }
        }

        public byte PreColumnPressureStatus
        {
            get { return _preColumnPressureStatus; }
            set { SetProperty(ref _preColumnPressureStatus, value, PreColumnPressureStatusPropertyName); }
        }

        public byte PressureStatus
        {
            get { return _pressureStatus; }
            set { SetProperty(ref _pressureStatus, value, PressureStatusPropertyName); }
        }

        public byte FlowStatus
        {
            get { return _flowStatus; }
            set { SetProperty(ref _flowStatus, value, FlowStatusPropertyName); }
        }

        /// <summary>
        /// Peeks the channel byte into the local (AuxEPC1 is only its starting value), and Back(1)
        /// steps back so Serialize reads the channel again. Returns the first instance of this type
        /// with that channel, or null.
        /// </summary>
        public IPacket SelectPacket(System.Collections.Generic.IEnumerable<IPacket> source, Wrapper wrapper)
        {
            var gasChannelEx = GasChannelEx.AuxEPC1;
            wrapper.AsByte(() => gasChannelEx, ex => gasChannelEx = ex);
            wrapper.Back(1);
            return source
                .OfType<GasStatusNotificationPacket2>()
                .FirstOrDefault(p => p.GasChannel == gasChannelEx);
        }

        public bool IsEqualsWith(IPacket packet)
        {
            throw new NotImplementedException();
        }
    }
}
