/*
 * Models one gas-channel status notification whose body layout depends on the channel kind and,
 * for inlet channels, also on a column type supplied from outside. Serialize is the only place the
 * layout is defined. It handles the channel byte first, branches to one of several fixed layouts
 * of flags, scaled values and padding, and raises the update notification once a read is complete.
 * SelectPacket lets a caller holding several instances find the one for the channel in an incoming
 * body without consuming that byte. Every property setter goes through SetProperty with its
 * matching name string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// GasChannel is an extra key beside P and C: one instance stands for one channel, and
    /// SelectPacket matches on it.
    /// </summary>
    internal class GasStatusNotificationPacket : PacketBase, IExtraIdPacket
    {
        #region Fields
        /// <summary>
        /// The setters below pass these strings to SetProperty, so the name SetProperty receives
        /// for each property comes from these fields.
        /// </summary>
        public string GasChannelPropertyName = "GasChannel";
        public string PressureFlowProgramPropertyName = "PressureFlowProgram";
        public string TargetValuePropertyName = "TargetValue";
        public string ColumnPressurePropertyName = "ColumnPressure";
        public string FlowPropertyName = "Flow";
        public string SeptumPurgePropertyName = "SeptumPurge";
        public string CapSplitStatusPropertyName = "CapSplitStatus";
        public string ColumnFlowPropertyName = "ColumnFlow";
        public string TotalFlowPropertyName = "TotalFlow";
        public string MakeupFlowPropertyName = "MakeupFlow";
        public string H2FlowPropertyName = "H2Flow";
        public string AirPropertyName = "Air";
        public string AnalyzeColumnPressurePropertyName = "AnalyzeColumnPressure";
        public string AnalyzeColumnFlowPropertyName = "AnalyzeColumnFlow";
        public string PreColumnPressurePropertyName = "PreColumnPressure";
        public string ColumnLinearSpeedPropertyName = "ColumnLinearSpeed";
        /// <summary>
        /// Called during each Serialize of an inlet channel, so the column type at that moment
        /// picks the layout. A null getter throws NullReferenceException there.
        /// </summary>
        private readonly Func<ColumnType> _columnType;
        private GasChannelEx _gasChannel;
        private bool _pressureFlowProgram;
        private double _targetValue;
        private double _columnPressure;
        private double _flow;
        private double _septumPurge;
        private InletType _capSplitStatus;
        private double _columnFlow;
        private double _totalFlow;
        private double _makeupFlow;
        private double _h2Flow;
        private double _air;
        private double _analyzeColumnPressure;
        private double _analyzeColumnFlow;
        private double _preColumnPressure;
        private double _columnLinearSpeed;
        #endregion

        /// <summary>
        /// The getter is stored but not called here, so the column type can change between packets
        /// without rebuilding this object.
        /// </summary>
        public GasStatusNotificationPacket(Func<ColumnType> columnTypeGetter)
        {
            _columnType = columnTypeGetter;
        }

        /// <summary>
        /// After the channel byte, every branch that handles a body covers 11 bytes: one flag byte,
        /// then two-byte values, then padding. For example, detector is 1 + 3×2 + 4 = 11 and NA
        /// inlet is 1 + 4×2 + 2 = 11. Each call gets both a getter and a setter, so the same
        /// sequence serves writing and reading.
        /// </summary>
        public override void Serialize(Wrapper wrapper)
        {
            // The channel must come first because its value picks the branch. When reading,
            // GasChannel is assigned here, before the switch inspects it.
            wrapper.AsByte(() => (byte)GasChannel, (b => GasChannel = (GasChannelEx)b));
            switch (GasChannel)
            {
                case GasChannelEx.InletColumn1:
                case GasChannelEx.InletColumn2:
                case GasChannelEx.InletColumn3:
                    // Nothing in the bytes handled here carries the column type, so the injected
                    // getter decides between the packed and capillary layouts.
                    switch (_columnType())
                    {
                        // With no column type, nothing past the channel byte is read or written.
                        case ColumnType.None:
                            break;
                        case ColumnType.PackedColumn:
                            // Only the value-2 bit carries the program flag. It is written as 2 or
                            // 0; on read, any byte with that bit set (for example 0x03) gives
                            // true, and the other bits are ignored.
                            wrapper.AsByte(() => (byte)(PressureFlowProgram ? 2 : 0), (b => PressureFlowProgram = (b & 2) > 0));
                            // Target Value
                            wrapper.AsUInt16(() => TargetValue*100, (d => TargetValue = d/100));
                            // Column Pressure
                            wrapper.AsUInt16(() => ColumnPressure*100, (d => ColumnPressure = d/100));
                            // Septum Purge
                            wrapper.AsUInt16(() => SeptumPurge*100, (d => SeptumPurge = d/100));
                            // Packed layout has three values against five for capillary; the four
                            // skipped bytes keep the body the same length.
                            wrapper.Skip(4);
                            break;
                        case ColumnType.CapillaryColumn:
                            // Index 0 of the bool sequence carries split versus splitless, and
                            // index 1 carries the program flag. Any status other than Split is
                            // written as false and comes back as Splitless.
                            wrapper.AsByte(() => ByteToBoolArrayHelper.ToByte(new bool[]
                            {
                                CapSplitStatus == InletType.Split, PressureFlowProgram
                            }), (b =>
                            {
                                var sequence = b.ToBoolArray();
                                CapSplitStatus = (sequence[0] ? InletType.Split : InletType.Splitless);
                                PressureFlowProgram = sequence[1];
                            }));
                            // Target Value
                            wrapper.AsUInt16(() => TargetValue*100, (d => TargetValue = d/100));
                            // Column Pressure
                            wrapper.AsUInt16(() => ColumnPressure*100, (d => ColumnPressure = d/100));
                            // Column  Flow
                            wrapper.AsUInt16(() => ColumnFlow*100, (d => ColumnFlow = d/100));
                            // Total Flow
                            wrapper.AsUInt16(() => TotalFlow*100, (d => TotalFlow = d/100));
                            // Septum Purge Flow
                            wrapper.AsUInt16(() => SeptumPurge*100, (d => SeptumPurge = d/100));
                            break;
                        default:
                            // An unknown column type throws before any body byte is handled.
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case GasChannelEx.Detector1:
                case GasChannelEx.Detector2:
                case GasChannelEx.Detector3:
                    // Same flag byte as the packed inlet layout, followed by the three detector
                    // gas values.
                    wrapper.AsByte(() => (byte)(PressureFlowProgram ? 2 : 0), (b => PressureFlowProgram = (b & 2) > 0));
                    // Values travel as hundredths: a MakeupFlow of 30.5 is written as 3050, and
                    // 3050 read back sets 30.5.
                    wrapper.AsUInt16(() => MakeupFlow*100, (d => MakeupFlow = d/100));
                    wrapper.AsUInt16(() => H2Flow*100, (d => H2Flow = d/100));
                    wrapper.AsUInt16(() => Air*100, (d => Air = d/100));
                    // Three values after the flag leave 4 padding bytes to fill out the 11-byte
                    // body.
                    wrapper.Skip(4);
                    break;
                case GasChannelEx.AuxEPC1:
                case GasChannelEx.AuxEPC2:
                case GasChannelEx.AuxEPC3:
                case GasChannelEx.AuxEPC4:
                    wrapper.AsByte(() => (byte)(PressureFlowProgram ? 2 : 0), (b => PressureFlowProgram = (b & 2) > 0));
                    // Aux EPC channels reuse the same flag byte but carry three pressure and flow
                    // values of their own, each in hundredths.
                    wrapper.AsUInt16(() => AnalyzeColumnPressure*100, (d => AnalyzeColumnPressure = d/100));
                    wrapper.AsUInt16(() => AnalyzeColumnFlow*100, (d => AnalyzeColumnFlow = d/100));
                    wrapper.AsUInt16(() => PreColumnPressure*100, (d => PreColumnPressure = d/100));
                    wrapper.Skip(4);
                    break;
                case GasChannelEx.NAInletColumn1:
                case GasChannelEx.NAInletColumn2:
                case GasChannelEx.NAInletColumn3:
                    // NA inlet channels use a fixed layout that does not consult the column type,
                    // unlike the other inlet channels.
                    wrapper.AsByte(() => (byte)(PressureFlowProgram ? 2 : 0), (b => PressureFlowProgram = (b & 2) > 0));
                    wrapper.AsUInt16(() => TargetValue*100, (d => TargetValue = d/100));
                    wrapper.AsUInt16(() => ColumnPressure*100, (d => ColumnPressure = d/100));
                    wrapper.AsUInt16(() => ColumnFlow*100, (d => ColumnFlow = d/100));
                    wrapper.AsUInt16(() => ColumnLinearSpeed*100, (d => ColumnLinearSpeed = d/100));
                    // Four values here leave only 2 padding bytes.
                    wrapper.Skip(2);
                    break;
                default:
                    // An unlisted channel throws after GasChannel has already been assigned, so
                    // RaiseUpdated below is not reached.
                    throw new ArgumentOutOfRangeException();
            }
            // Only after a read, and only once every field of the chosen branch has been set, so
            // the notification fires once per packet and never while writing.
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        public GasChannelEx GasChannel
        {
            get { return _gasChannel; }
            set { SetProperty(ref _gasChannel, value, GasChannelPropertyName); }
        }

        public bool PressureFlowProgram
        {
            get { return _pressureFlowProgram; }
            set { SetProperty(ref _pressureFlowProgram, value, PressureFlowProgramPropertyName); }
        }

        public double TargetValue
        {
            get { return _targetValue; }
            set { SetProperty(ref _targetValue, value, TargetValuePropertyName); }
        }

        public double ColumnPressure
        {
            get { return _columnPressure; }
            set { SetProperty(ref _columnPressure, value, ColumnPressurePropertyName); }
        }

        public double Flow
        {
            get { return _flow; }
            set { SetProperty(ref _flow, value, FlowPropertyName); }
        }

        public double SeptumPurge
        {
            get { return _septumPurge; }
            set { SetProperty(ref _septumPurge, value, SeptumPurgePropertyName); }
        }

        public InletType CapSplitStatus
        {
            get { return _capSplitStatus; }
            set { SetProperty(ref _capSplitStatus, value, CapSplitStatusPropertyName); }
        }

        public double ColumnFlow
        {
            get { return _columnFlow; }
            set { SetProperty(ref _columnFlow, value, ColumnFlowPropertyName); }
        }

        public double TotalFlow
        {
            get { return _totalFlow; }
            set { SetProperty(ref _totalFlow, value, TotalFlowPropertyName); }
        }

        public double MakeupFlow
        {
            get { return _makeupFlow; }
            set { SetProperty(ref _makeupFlow, value, MakeupFlowPropertyName); }
        }

        public double H2Flow
        {
            get { return _h2Flow; }
            set { SetProperty(ref _h2Flow, value, H2FlowPropertyName); }
        }

        public double Air
        {
            get { return _air; }
            set { SetProperty(ref _air, value, AirPropertyName); }
        }

        public double AnalyzeColumnPressure
        {
            get { return _analyzeColumnPressure; }
            set { SetProperty(ref _analyzeColumnPressure, value, AnalyzeColumnPressurePropertyName); }
        }

        public double AnalyzeColumnFlow
        {
            get { return _analyzeColumnFlow; }
            set { SetProperty(ref _analyzeColumnFlow, value, AnalyzeColumnFlowPropertyName); }
        }

        public double PreColumnPressure
        {
            get { return _preColumnPressure; }
            set { SetProperty(ref _preColumnPressure, value, PreColumnPressurePropertyName); }
        }

        public double ColumnLinearSpeed
        {
            get { return _columnLinearSpeed; }
            set { SetProperty(ref _columnLinearSpeed, value, ColumnLinearSpeedPropertyName); }
        }

        /// <summary>
        /// P and C are fixed per class. The three gas status classes share this P and differ only
        /// in C.
        /// </summary>
        protected override byte P
        {
            get { return 0x08; }
        }

        protected override byte C
        {
            get { return 0x80; }
        }

        /// <summary>
        /// Peeks the channel byte. AsByte reads it into the local (AuxEPC1 is only its starting
        /// value), and Back(1) steps back so a later Serialize reads the channel again. Returns the
        /// first instance in source with that channel, or null if none matches.
        /// </summary>
        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            var channel = GasChannelEx.AuxEPC1;
            wrapper.AsByte(() => channel, ex => channel = ex);
            wrapper.Back(1);
            return source
                .OfType<GasStatusNotificationPacket>()
                .FirstOrDefault(p => p.GasChannel == channel);
        }

        public bool IsEqualsWith(IPacket packet)
        {
            throw new NotImplementedException();
        }
    }
}
