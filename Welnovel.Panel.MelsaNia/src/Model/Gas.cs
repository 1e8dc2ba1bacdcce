/*
 * Models one gas path of the instrument as a set of bindable properties and keeps them in step
 * with up to six protocol packets through a PropertyMapper. The constructor fixes which packets
 * exist: a GasChannel other than None brings the pressure-program setup packet and the
 * working-mode extend packet, and a GasChannelEx other than None brings the working-pattern packet
 * and three status notification packets. Packet updates arrive through PacketUpdated and are
 * copied into the properties, while TransferMode, TransferConfig and Cooling copy properties into
 * packets and return them as lazy sequences. The pressure program lives in Iso as a flat list of
 * triples, which UpdateProgram builds from received setup packets and GetProgramPackets turns back
 * into setup packets. Status codes from the third status packet set the out-of-norm flags that
 * IsReady combines.
 */
namespace Welnovel.Panel.MelsaNia.Model
{
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.MelsaNia.Helpers;
    using PropertyMapper = Welnovel.Panel.MelsaNia.Helpers.PropertyMapper;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class Gas : NotifyPropertyChanged, IDevicePart, IDisposable, IModeDevice, IConfigDevice
    {
        /// <summary>
        /// Per-packet table of property maps: indexing it with a packet gives that packet's map
        /// set, which the AddMap calls in the constructor fill. Each AddMap call registers four
        /// lambdas: read and write a property of this object, then read and write a field of the
        /// packet. PacketUpdated runs ToOwner on the set of the packet that raised Updated, and the
        /// transfer methods run ToMember before yielding a packet, so every map supplies both
        /// directions even when one of them does nothing.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();
        /// <summary>
        /// The six packet fields stay null unless the matching constructor branch runs. Packets
        /// filters out the nulls, so code that walks Packets sees only the packets this gas path
        /// owns.
        /// </summary>
        private readonly GasWorkingPatternPacket _gasWorkingPatternPacket;
        private readonly WorkingModeExtendPacket _workingModeExtendPacket;
        /// <summary>
        /// Has no mapper entry; UpdateProgram reads its fields whenever it raises Updated and
        /// whenever PressureUnit is set.
        /// </summary>
        private readonly GasPressureProgramSetupPacket _pressureProgramSetupPacket;
        private readonly GasStatusNotificationPacket _gasStatusNotificationPacket;
        private readonly GasStatusNotificationPacket1 _gasStatusNotificationPacket1;
        private readonly GasStatusNotificationPacket2 _gasStatusNotificationPacket2;
        public const string GasChannelPropertyName = "GasChannel";
        private GasChannel _gasChannel;
        /// <summary>
        /// Channel of the auxiliary branch. A value other than None at construction creates the
        /// program setup and extend packets, and the channel is also mapped to the extend packet's
        /// ChannelNo, so an update from that packet can rewrite it.
        /// </summary>
        [MeasuredParameter]
        public GasChannel GasChannel
        {
            set
            {
                SetProperty(ref _gasChannel, value, GasChannelPropertyName);
            }
            get
            {
                return _gasChannel;
            }
        }

        public const string GasChannel3PropertyName = "GasChannel3";
        private GasChannel3 _gasChannel3;
        /// <summary>
        /// Stored from the constructor; no packet map reads or writes it.
        /// </summary>
        [MeasuredParameter]
        public GasChannel3 GasChannel3
        {
            set
            {
                SetProperty(ref _gasChannel3, value, GasChannel3PropertyName);
            }
            get
            {
                return _gasChannel3;
            }
        }

        public const string PressureUnitPropertyName = "PressureUnit";
        private PressureUnits _pressureUnit;
        /// <summary>
        /// Display unit for column pressure and for the pressure entries in Iso. The packets carry
        /// kPa, as the conversions in the constructor maps, UpdateProgram and GetProgramPackets
        /// show.
        /// </summary>
        public PressureUnits PressureUnit
        {
            set
            {
                SetProperty(ref _pressureUnit, value, PressureUnitPropertyName);
                // Re-reads the last received program segment so that its target pressure in Iso is
                // written in the new unit. Only the entries of that one segment are rewritten, and
                // when its SerialNo is 0 Iso is rebuilt with three entries. When the path has no
                // program packet, the call returns at once.
                UpdateProgram(_pressureProgramSetupPacket);
            }
            get
            {
                return _pressureUnit;
            }
        }

        public const string GasChannelExPropertyName = "GasChannelEx";
        private GasChannelEx _gasChannelEx;
        [MeasuredParameter]
        public GasChannelEx GasChannelEx
        {
            set
            {
                SetProperty(ref _gasChannelEx, value, GasChannelExPropertyName);
            }
            get
            {
                return _gasChannelEx;
            }
        }

        private readonly InstrumentInformationPacket _instrumentInformationPacket;
        /// <summary>
        /// Stores the channel identifiers and the instrument information, then builds only the
        /// packets that the given channels call for and subscribes PacketUpdated to each one. Both
        /// branches can run, giving six packets; when both channels are None, no packet is created
        /// and the mapper stays empty.
        /// </summary>
        public Gas(GasChannel gasChannel, GasChannel3 gasChannel3, GasChannelEx gasChannelEx,
            InstrumentInformationPacket instrumentInformationPacket)
        {
            _gasChannel = gasChannel;
            _gasChannel3 = gasChannel3;
            _gasChannelEx = gasChannelEx;
            _instrumentInformationPacket = instrumentInformationPacket;

            // 辅助气相关
            // 联机下发-气路高级设置
            // 联机上传-工作模式扩展参数
            if (_gasChannel != GasChannel.None)
            {
                // Carries one program segment per packet, numbered by SerialNo. UpdateProgram
                // reads it directly instead of going through the mapper.
                _pressureProgramSetupPacket = new GasPressureProgramSetupPacket
                    {
                        GasChannel = gasChannel,
                    };
                // This subscription pairs with Dispose, which detaches the same handler from each
                // packet that Packets returns.
                _pressureProgramSetupPacket.Updated += PacketUpdated;

                // Tagged with this path's channel number; the number is mapped back to GasChannel
                // at the end of this block.
                _workingModeExtendPacket = new WorkingModeExtendPacket
                    {
                        ChannelNo = (byte)_gasChannel,
                    };
                _workingModeExtendPacket.Updated += PacketUpdated;
                // Split is a bool here while the packet holds an InletType. True writes Split and
                // false writes Splitless, and any InletType other than Split reads as false.
                _mapper[_workingModeExtendPacket].AddMap(() => Split, b => Split = b,
                    () => _workingModeExtendPacket.InletType == InletType.Split,
                    b => _workingModeExtendPacket.InletType = b ? InletType.Split : InletType.Splitless);
                // The packet keeps the ratio as a ushort, so ToMember drops the fraction: a
                // SplitRatio of 20.6 goes out as 20.
                _mapper[_workingModeExtendPacket].AddMap(() => SplitRatio, b => SplitRatio = b,
                    () => _workingModeExtendPacket.SplitRatio,
                    b => _workingModeExtendPacket.SplitRatio = (ushort)b);
                _mapper[_workingModeExtendPacket].AddMap(() => this.SeptumPurgeMode, b => this.SeptumPurgeMode = b,
                    () => _workingModeExtendPacket.SeptumPurgeMode,
                    b => _workingModeExtendPacket.SeptumPurgeMode = b);
                _mapper[_workingModeExtendPacket].AddMap(() => SeptumPurgeTime, b => SeptumPurgeTime = b,
                    () => _workingModeExtendPacket.PurgeTime,
                    b => _workingModeExtendPacket.PurgeTime = b);
                _mapper[_workingModeExtendPacket].AddMap(() => SeptumPurgeFlow, b => SeptumPurgeFlow = b,
                    () => _workingModeExtendPacket.PurgeFlow,
                    b => _workingModeExtendPacket.PurgeFlow = b);
                // ChannelNo is a byte on the packet, so the GasChannel enum is cast in both
                // directions.
                _mapper[_workingModeExtendPacket].AddMap(() => this.GasChannel, b => this.GasChannel = b,
                    () => (GasChannel)_workingModeExtendPacket.ChannelNo,
                    b => _workingModeExtendPacket.ChannelNo = (byte)b);
            }

            // 入口气相关
            // 联机下发-入口进样口状态生成包
            // 联机上传-状态通知包I
            if (gasChannelEx != GasChannelEx.None)
            {
                // Carries the setpoints of the inlet branch. TransferMode, TransferConfig and
                // Cooling each yield this packet first.
                _gasWorkingPatternPacket = new GasWorkingPatternPacket
                    {
                        GasChannel = _gasChannelEx,
                    };
                _gasWorkingPatternPacket.Updated += PacketUpdated;
                _mapper[_gasWorkingPatternPacket].AddMap(() => GasType, type => GasType = type,
                    () => _gasWorkingPatternPacket.GasType, type => _gasWorkingPatternPacket.GasType = type);
                _mapper[_gasWorkingPatternPacket].AddMap(() => MakeupGasFlow, v => MakeupGasFlow = v,
                    () => _gasWorkingPatternPacket.MakeupGasFlow, v => _gasWorkingPatternPacket.MakeupGasFlow = v);
                _mapper[_gasWorkingPatternPacket].AddMap(() => H2Flow, v => H2Flow = v,
                    () => _gasWorkingPatternPacket.H2Flow, v => _gasWorkingPatternPacket.H2Flow = v);
                _mapper[_gasWorkingPatternPacket].AddMap(() => AirFlow, v => AirFlow = v,
                    () => _gasWorkingPatternPacket.AirFlow, v => _gasWorkingPatternPacket.AirFlow = v);
                _mapper[_gasWorkingPatternPacket].AddMap(() => GasMode, v => GasMode = v,
                    () => _gasWorkingPatternPacket.GasMode, v => _gasWorkingPatternPacket.GasMode = v);
                _mapper[_gasWorkingPatternPacket].AddMap(() => UseProgram, v => UseProgram = v,
                    () => _gasWorkingPatternPacket.UseProgram, v => _gasWorkingPatternPacket.UseProgram = v);
                _mapper[_gasWorkingPatternPacket].AddMap(() => AnalyzeColumnValue, v => AnalyzeColumnValue = v,
                    () => _gasWorkingPatternPacket.AnalyzeColumn, v => _gasWorkingPatternPacket.AnalyzeColumn = v);
                _mapper[_gasWorkingPatternPacket].AddMap(() => PreColumnValue, v => PreColumnValue = v,
                    () => _gasWorkingPatternPacket.PreColumn, v => _gasWorkingPatternPacket.PreColumn = v);
                _mapper[_gasWorkingPatternPacket].AddMap(() => GasSaver, v => GasSaver = v,
                    () => _gasWorkingPatternPacket.GasSaver, v => _gasWorkingPatternPacket.GasSaver = v);
                _mapper[_gasWorkingPatternPacket].AddMap(() => GasSaverFlow, v => GasSaverFlow = v,
                    () => _gasWorkingPatternPacket.GasSaverFlow, v => _gasWorkingPatternPacket.GasSaverFlow = v);
                // GasSaverTime is cast to ushort on the way to the packet, which drops any
                // fraction: 7.9 becomes 7.
                _mapper[_gasWorkingPatternPacket].AddMap(() => GasSaverTime, v => GasSaverTime = v,
                    () => _gasWorkingPatternPacket.GasSaverTime, v => _gasWorkingPatternPacket.GasSaverTime = (ushort)v);
                _mapper[_gasWorkingPatternPacket].AddMap(() => SeptumPurge, v => SeptumPurge = v,
                    () => _gasWorkingPatternPacket.SeptumPurgeFlow, v => _gasWorkingPatternPacket.SeptumPurgeFlow = v);
                // PFS is mapped here, but whenever Iso has entries, TransferMode overwrites the
                // packet's PFS with Iso[0] right after ToMember.
                _mapper[_gasWorkingPatternPacket].AddMap(() => PFS, v => PFS = v,
                    () => _gasWorkingPatternPacket.PFS, v => _gasWorkingPatternPacket.PFS = v);

                // The lambda reads _gasChannelEx each time it is called and picks the column data
                // from the instrument information: InletColumn1 gives Inlet1Column, InletColumn2
                // gives Inlet2Column, and any other value gives Inlet3Column. The GasChannelEx map
                // below can change the field, so the chosen column follows its current value.
                _gasStatusNotificationPacket = new GasStatusNotificationPacket(() =>
                    _gasChannelEx == GasChannelEx.InletColumn1 ? _instrumentInformationPacket.Inlet1Column : (_gasChannelEx == GasChannelEx.InletColumn2 ? _instrumentInformationPacket.Inlet2Column : _instrumentInformationPacket.Inlet3Column))
                    {
                        GasChannel = _gasChannelEx,
                    };
                _gasStatusNotificationPacket.Updated += PacketUpdated;

                // TargetValue feeds four maps. TargetPFS takes it as it is, while
                // ColumnPressureControlled, ColumnFlowControlled and CapLinearSpeedControlled each
                // filter it by GasMode, so which controlled value gets a number depends on the
                // mode at update time.
                _mapper[_gasStatusNotificationPacket].AddMap(() => TargetPFS, d => TargetPFS = d,
                    () => _gasStatusNotificationPacket.TargetValue, d => _gasStatusNotificationPacket.TargetValue = d);
                // The packet reports pressure in kPa. The owner setter converts it into
                // PressureUnit, and the owner getter converts it back to kPa for the packet; with
                // PressureUnit set to kPa, both conversions leave the value unchanged.
                _mapper[_gasStatusNotificationPacket].AddMap(() => UnitsConverter.Convert(ColumnPressureMeasured, PressureUnit, PressureUnits.kPa), d => ColumnPressureMeasured = UnitsConverter.Convert(d, PressureUnits.kPa, PressureUnit),
                    () => _gasStatusNotificationPacket.ColumnPressure, d => _gasStatusNotificationPacket.ColumnPressure = d);
                // Only in Pressure mode does the target become a controlled pressure, converted
                // from kPa to PressureUnit; in every other mode the property is set to NaN.
                _mapper[_gasStatusNotificationPacket].AddMap(() => ColumnPressureControlled,
                    d =>
                        ColumnPressureControlled = GasMode == GasMode.Pressure
                            ? UnitsConverter.Convert(d, PressureUnits.kPa, PressureUnit)
                            : double.NaN, () => _gasStatusNotificationPacket.TargetValue,
                    d => _gasStatusNotificationPacket.TargetValue = d);
                _mapper[_gasStatusNotificationPacket].AddMap(() => FlowMeasured, d => FlowMeasured = d,
                    () => _gasStatusNotificationPacket.Flow, d => _gasStatusNotificationPacket.Flow = d);
                _mapper[_gasStatusNotificationPacket].AddMap(() => SeptumPurgeMeasured, d => SeptumPurgeMeasured = d,
                    () => _gasStatusNotificationPacket.SeptumPurge, d => _gasStatusNotificationPacket.SeptumPurge = d);
                _mapper[_gasStatusNotificationPacket].AddMap(() => CapSplitStatus, d => CapSplitStatus = d,
                    () => _gasStatusNotificationPacket.CapSplitStatus, d => _gasStatusNotificationPacket.CapSplitStatus = d);
                _mapper[_gasStatusNotificationPacket].AddMap(() => ColumnFlowMeasured, d => ColumnFlowMeasured = d,
                    () => _gasStatusNotificationPacket.ColumnFlow, d => _gasStatusNotificationPacket.ColumnFlow = d);
                // The owner setter ignores the incoming value and writes NaN each time this
                // packet's maps run.
                _mapper[_gasStatusNotificationPacket].AddMap(() => ColumnFlowControlled, d => ColumnFlowControlled = double.NaN,
                    () => _gasStatusNotificationPacket.TargetValue, d => _gasStatusNotificationPacket.TargetValue = d);
                _mapper[_gasStatusNotificationPacket].AddMap(() => TotalFlow, d => TotalFlow = d,
                    () => _gasStatusNotificationPacket.TotalFlow, d => _gasStatusNotificationPacket.TotalFlow = d);
                _mapper[_gasStatusNotificationPacket].AddMap(() => MakeUpFlowMeasured, d => MakeUpFlowMeasured = d,
                    () => _gasStatusNotificationPacket.MakeupFlow, d => _gasStatusNotificationPacket.MakeupFlow = d);
                _mapper[_gasStatusNotificationPacket].AddMap(() => H2FlowMeasured, d => H2FlowMeasured = d,
                    () => _gasStatusNotificationPacket.H2Flow, d => _gasStatusNotificationPacket.H2Flow = d);
                _mapper[_gasStatusNotificationPacket].AddMap(() => AirFlowMeasured, d => AirFlowMeasured = d,
                    () => _gasStatusNotificationPacket.Air, d => _gasStatusNotificationPacket.Air = d);
                _mapper[_gasStatusNotificationPacket].AddMap(() => AnalyseColumnPressureMeasured,
                    d => AnalyseColumnPressureMeasured = d,
                    () => _gasStatusNotificationPacket.AnalyzeColumnPressure,
                    d => _gasStatusNotificationPacket.AnalyzeColumnPressure = d);
                _mapper[_gasStatusNotificationPacket].AddMap(() => AnalyseColumnFlowMeasured, d => AnalyseColumnFlowMeasured = d,
                    () => _gasStatusNotificationPacket.AnalyzeColumnFlow, d => _gasStatusNotificationPacket.AnalyzeColumnFlow = d);
                _mapper[_gasStatusNotificationPacket].AddMap(() => PreColumnPressureMeasured, d => PreColumnPressureMeasured = d,
                    () => _gasStatusNotificationPacket.PreColumnPressure,
                    d => _gasStatusNotificationPacket.PreColumnPressure = d);
                _mapper[_gasStatusNotificationPacket].AddMap(() => ColumnLinearSpeedMeasured, d => ColumnLinearSpeedMeasured = d,
                    () => _gasStatusNotificationPacket.ColumnLinearSpeed, d => _gasStatusNotificationPacket.ColumnLinearSpeed = d);
                // Mapping GasChannelEx lets a status update rewrite the channel, which also
                // changes the column that the lambda above selects.
                _mapper[_gasStatusNotificationPacket].AddMap(() => GasChannelEx, ex => GasChannelEx = ex,
                    () => _gasStatusNotificationPacket.GasChannel, ex => _gasStatusNotificationPacket.GasChannel = ex);

                // A second status packet tagged with the same channel. Its updates reach
                // TargetTotalFlow and CapLinearSpeed through the next two maps.
                _gasStatusNotificationPacket1 = new GasStatusNotificationPacket1
                    {
                        GasChannel = _gasChannelEx,
                    };
                _gasStatusNotificationPacket1.Updated += PacketUpdated;

                _mapper[_gasStatusNotificationPacket1].AddMap(() => TargetTotalFlow, d => TargetTotalFlow = d,
                    () => _gasStatusNotificationPacket1.TargetTotalFlow, d => _gasStatusNotificationPacket1.TargetTotalFlow = d);
                _mapper[_gasStatusNotificationPacket1].AddMap(() => CapLinearSpeed, d => CapLinearSpeed = d,
                    () => _gasStatusNotificationPacket1.CapLinearSpeed, d => _gasStatusNotificationPacket1.CapLinearSpeed = d);
                // Registered on _gasStatusNotificationPacket, so CapLinearSpeedControlled is
                // refreshed from TargetValue together with the other target maps. Outside
                // LinearSpeed mode it becomes NaN.
                _mapper[_gasStatusNotificationPacket].AddMap(() => CapLinearSpeedControlled,
                    d => CapLinearSpeedControlled = GasMode == GasMode.LinearSpeed ? d : double.NaN,
                    () => _gasStatusNotificationPacket.TargetValue, d => _gasStatusNotificationPacket.TargetValue = d);

                // The third status packet carries integer status codes. Each map below has an
                // empty member setter, so these values travel only from the packet to the
                // properties, and ToMember leaves the packet as it is.
                _gasStatusNotificationPacket2 = new GasStatusNotificationPacket2
                    {
                        GasChannel = _gasChannelEx,
                    };
                _gasStatusNotificationPacket2.Updated += PacketUpdated;

                // Writing ColumnPressureStatus and TotalFlowStatus through these maps also
                // recomputes the out-of-norm flags inside their property setters.
                _mapper[_gasStatusNotificationPacket2].AddMap(() => ColumnPressureStatus,
                    i => ColumnPressureStatus = i, () => _gasStatusNotificationPacket2.ColumnPressureStatus, i => { });
                _mapper[_gasStatusNotificationPacket2].AddMap(() => TotalFlowStatus, i => TotalFlowStatus = i,
                    () => _gasStatusNotificationPacket2.TotalFlowStatus, i => { });
                _mapper[_gasStatusNotificationPacket2].AddMap(() => SeptumPurgeStatus, i => SeptumPurgeStatus = i,
                    () => _gasStatusNotificationPacket2.SeptumPurgeStatus, i => { });
                _mapper[_gasStatusNotificationPacket2].AddMap(() => MakeupFlowStatus, i => MakeupFlowStatus = i,
                    () => _gasStatusNotificationPacket2.MakeupFlowStatus, i => { });
                _mapper[_gasStatusNotificationPacket2].AddMap(() => H2FlowStatus, i => H2FlowStatus = i,
                    () => _gasStatusNotificationPacket2.H2FlowStatus, i => { });
                _mapper[_gasStatusNotificationPacket2].AddMap(() => AirFlowStatus, i => AirFlowStatus = i,
                    () => _gasStatusNotificationPacket2.AirFlowStatus, i => { });
                _mapper[_gasStatusNotificationPacket2].AddMap(() => AnalyzeColumnPressureStatus,
                    i => AnalyzeColumnPressureStatus = i, () => _gasStatusNotificationPacket2.AnalyzeColumnPressureStatus,
                    i => { });
                _mapper[_gasStatusNotificationPacket2].AddMap(() => AnalyzeColumnFlowStatus,
                    i => AnalyzeColumnFlowStatus = i, () => _gasStatusNotificationPacket2.AnalyzeColumnFlowStatus,
                    i => { });
                _mapper[_gasStatusNotificationPacket2].AddMap(() => PreColumnPressureStatus,
                    i => PreColumnPressureStatus = i, () => _gasStatusNotificationPacket2.PreColumnPressureStatus, i => { });
                _mapper[_gasStatusNotificationPacket2].AddMap(() => PressureStatus, i => PressureStatus = i,
                    () => _gasStatusNotificationPacket2.PressureStatus, i => { });
                _mapper[_gasStatusNotificationPacket2].AddMap(() => FlowStatus, i => FlowStatus = i,
                    () => _gasStatusNotificationPacket2.FlowStatus, i => { });
            }
        }

        /// <summary>
        /// One handler serves every packet's Updated event. The program setup packet is handled
        /// separately because it has no mapper entry; every other sender is looked up in the mapper
        /// and copied into the properties.
        /// </summary>
        private void PacketUpdated(object sender, EventArgs e)
        {
            if (sender == _pressureProgramSetupPacket)
            {
                UpdateProgram(_pressureProgramSetupPacket);
                return;
            }

            // The sender is used as the key, so it has to be one of the packets registered in the
            // constructor.
            _mapper[sender].ToOwner();
        }

        /// <summary>
        /// Writes one received program segment into Iso. Segment n occupies three slots starting at
        /// n*3-1: ramp rate, target pressure, hold time. Segment 0 has no rate, so it fills only
        /// slots 0 and 1. Example: SerialNo 2 gives index 6, Iso is padded to nine entries, and the
        /// rate, target and hold land at 5, 6 and 7.
        /// </summary>
        private void UpdateProgram(GasPressureProgramSetupPacket packet)
        {
            // A path without an auxiliary channel has no program packet, which also makes the
            // PressureUnit setter leave Iso alone.
            if (packet == null)
            {
                return;
            }

            var index = packet.SerialNo*3;
            // Segment 0 starts a new list and drops every earlier segment, so any segments that
            // arrived before a segment 0 are lost. Later segments extend the current Iso.
            var list = index == 0 ? new List<double>() : Iso;
            // Zero padding makes the list long enough for this segment plus the rate slot of the
            // next one: SerialNo 0 gives three entries, and SerialNo 1 gives at least six.
            while (list.Count < index + 3)
            {
                list.Add(0);
            }

            // Segment 0 has no ramp before it, so no rate is stored for it.
            if (index != 0)
            {
                list[index - 1] = packet.PressureRate;
            }
            // In Pressure mode the target arrives in kPa and is stored in PressureUnit; in other
            // modes it is stored unconverted.
            list[index] = GasMode == GasMode.Pressure
                ? UnitsConverter.Convert(packet.TargetPressure, PressureUnits.kPa, PressureUnit)
                : packet.TargetPressure;
            list[index + 1] = packet.HoldTime;
            // For segments after 0, the current Iso list has been padded and written in place, so
            // assigning a fresh copy hands the Iso setter a new reference to store and report.
            Iso = list.ToList();
        }

        /// <summary>
        /// Detaches PacketUpdated from every existing packet, so later updates no longer reach this
        /// object's properties.
        /// </summary>
        public void Dispose()
        {
            Packets.ProcessAll(p => { p.Updated -= PacketUpdated; });
        }

        /// <summary>
        /// Lazy sequence of the packets that send the current method: the working pattern first,
        /// then the extend packet if there is one, then the program segments. Because this is an
        /// iterator, ToMember and the PFS override run only as the caller enumerates, so property
        /// changes made before enumeration reaches a packet are still included.
        /// </summary>
        public IEnumerable<IPacket> TransferMode()
        {
            _mapper[_gasWorkingPatternPacket].ToMember();
            // The first Iso entry is the program's initial setpoint, and it replaces the PFS value
            // that ToMember has just copied into the packet. With an empty Iso, the mapped PFS
            // stays.
            if (Iso.Count > 0)
            {
                _gasWorkingPatternPacket.PFS = Iso[0];
            }
            yield return _gasWorkingPatternPacket;
            // Present only when GasChannel was not None at construction.
            if (_workingModeExtendPacket != null)
            {
                _mapper[_workingModeExtendPacket].ToMember();
                yield return _workingModeExtendPacket;
            }
            foreach (var packet in GetProgramPackets())
            {
                yield return packet;
            }
        }

        /// <summary>
        /// Rebuilds program setup packets from Iso by walking it from index -1. A new packet is
        /// created and yielded at i = -1 (segment 0, rate 0) and at each i where i % 3 == 2 (rate
        /// taken from Iso[i]), and the next two indices fill its target and hold time. Example: an
        /// Iso of six entries yields segments 0, 1 and 2. Segment 0 gets Iso[0] and Iso[1], segment
        /// 1 gets rate Iso[2] with Iso[3] and Iso[4], and segment 2 gets only rate Iso[5].
        /// </summary>
        private IEnumerable<IPacket> GetProgramPackets()
        {
            // This instance is replaced at i = -1 before anything is written to it or yielded.
            var packet = new GasPressureProgramSetupPacket();
            // In C# the remainder keeps the sign of the dividend, so at i = -1 neither i % 3 == 0
            // nor i % 3 == 1 holds, and only the i < 0 branch runs.
            for (var i = -1; i < Iso.Count; i++)
            {
                if (i % 3 == 0)
                {
                    // Pressure targets are converted from PressureUnit back to kPa, the reverse of
                    // UpdateProgram; other modes pass the value through.
                    packet.TargetPressure = GasMode == GasMode.Pressure
                        ? UnitsConverter.Convert(Iso[i], PressureUnit, PressureUnits.kPa)
                        : Iso[i];
                }
                if (i % 3 == 1)
                {
                    packet.HoldTime = Iso[i];
                }
                if (i % 3 == 2 || i < 0)
                {
                    packet = new GasPressureProgramSetupPacket
                    {
                        GasChannel = _gasChannel,
                        SerialNo = (byte) ((i + 1) / 3),
                        PressureRate = i < 0 ? 0 : Iso[i],
                    };
                    // Each packet is yielded as soon as it is created, before its target and hold
                    // are filled in on the next iterations. Its fields are complete only once the
                    // enumeration has moved past those indices.
                    yield return packet;
                }
            }
        }

        /// <summary>
        /// Refreshes only the working-pattern packet from the properties and sends it. Unlike
        /// TransferMode, it leaves PFS as mapped and sends neither the extend packet nor the
        /// program.
        /// </summary>
        public IEnumerable<IPacket> TransferConfig()
        {
            _mapper[_gasWorkingPatternPacket].ToMember();
            yield return _gasWorkingPatternPacket;
        }

        public IEnumerable<IPacket> Packets
        {
            // Skips the null packets of channels that were None at construction. With both
            // channels set, the order is setup, working pattern, extend, then the three status
            // packets.
            get { return GetPackets().Where(p => p != null); }
        }

        private IEnumerable<IPacket> GetPackets()
        {
            yield return _pressureProgramSetupPacket;
            yield return _gasWorkingPatternPacket;
            yield return _workingModeExtendPacket;
            yield return _gasStatusNotificationPacket;
            yield return _gasStatusNotificationPacket1;
            yield return _gasStatusNotificationPacket2;
        }

        /// <summary>
        /// True only when none of the four out-of-norm flags is set. The status setters below
        /// recompute ColumnPressureOutOfNorm, CapLinearSpeedOutOfNorm and TotalFlowOutOfNorm;
        /// ColumnFlowOutOfNorm changes only through its public setter.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return !ColumnPressureOutOfNorm && !CapLinearSpeedOutOfNorm && !ColumnFlowOutOfNorm &&
                       !TotalFlowOutOfNorm;
            }
        }

        /// <summary>
        /// Switches the path to flow control at CoolingFlow, then yields the working-pattern
        /// packet. As an iterator, it changes GasMode and Iso only when enumerated. It calls no
        /// ToMember, so the yielded packet holds whatever values its last mapping or update left in
        /// it.
        /// </summary>
        public IEnumerable<IPacket> Cooling()
        {
            GasMode = GasMode.Flow;
            // The three entries follow the Iso layout: initial value, hold time of zero, and a
            // zero rate slot for the next segment.
            Iso = new List<double> { CoolingFlow, 0d , 0d};
            yield return _gasWorkingPatternPacket;
        }

        public const string UseProgramPropertyName = "UseProgram";
        private bool _useProgram;
        /// <summary>
        /// The attribute alias is GasUseProgram rather than the property name; the value is mapped
        /// to the working-pattern packet's UseProgram.
        /// </summary>
        [AssignedParameter(Alias = "GasUseProgram")]
        public bool UseProgram
        {
            set
            {
                SetProperty(ref _useProgram, value, UseProgramPropertyName);
            }
            get
            {
                return _useProgram;
            }
        }

        public const string IsoPropertyName = "Iso";
        /// <summary>
        /// Holds the program as flat triples in the layout that UpdateProgram describes. It starts
        /// empty, so until entries are added, TransferMode keeps the mapped PFS and
        /// GetProgramPackets yields only a segment-0 packet with a default target and hold.
        /// </summary>
        private List<double> _iso = new List<double>();
        [AssignedParameter(Alias = "Iso")]
        public List<double> Iso
        {
            set
            {
                SetProperty(ref _iso, value, IsoPropertyName);
            }
            get
            {
                return _iso;
            }
        }

        public const string MakeupGasFlowPropertyName = "MakeupGasFlow";
        private double _makeupGasFlow;
        [AssignedParameter(Alias = "MakeupGasFlow")]
        public double MakeupGasFlow
        {
            set
            {
                SetProperty(ref _makeupGasFlow, value, MakeupGasFlowPropertyName);
            }
            get
            {
                return _makeupGasFlow;
            }
        }

        public const string H2FlowPropertyName = "H2Flow";
        private double _h2Flow;
        [AssignedParameter(Alias = "H2Flow")]
        public double H2Flow
        {
            set
            {
                SetProperty(ref _h2Flow, value, H2FlowPropertyName);
            }
            get
            {
                return _h2Flow;
            }
        }

        public const string AirFlowPropertyName = "AirFlow";
        private double _airFlow;
        [AssignedParameter(Alias = "AirFlow")]
        public double AirFlow
        {
            set
            {
                SetProperty(ref _airFlow, value, AirFlowPropertyName);
            }
            get
            {
                return _airFlow;
            }
        }

        public const string GasTypePropertyName = "GasType";
        private MakeupGasType _gasType;
        [AssignedParameter(Alias = "GasType")]
        public MakeupGasType GasType
        {
            set
            {
                SetProperty(ref _gasType, value, GasTypePropertyName);
            }
            get
            {
                return _gasType;
            }
        }

        public const string GasModePropertyName = "GasMode";
        private GasMode _gasMode;
        [AssignedParameter(Alias = "GasMode")]
        public GasMode GasMode
        {
            set
            {
                SetProperty(ref _gasMode, value, GasModePropertyName);
            }
            get
            {
                return _gasMode;
            }
        }

        public const string GasModePossibilitiesPropertyName = "GasModePossibilities";
        /// <summary>
        /// Starts with four allowed GasMode codes, exposed under the GasMode alias next to the
        /// assigned GasMode value; the setter can replace the set.
        /// </summary>
        private int[] _gasModePossibilities = new[] { 0, 1, 2, 6 };
        [AllowableParameter(Alias = "GasMode")]
        public int[] GasModePossibilities
        {
            set
            {
                SetProperty(ref _gasModePossibilities, value, GasModePossibilitiesPropertyName);
            }
            get
            {
                return _gasModePossibilities;
            }
        }

        public const string AnalyzeColumnValuePropertyName = "AnalyzeColumnValue";
        private double _analyzeColumnValue;
        [AssignedParameter(Alias = "AnalyzeColumnValue")]
        public double AnalyzeColumnValue
        {
            set
            {
                SetProperty(ref _analyzeColumnValue, value, AnalyzeColumnValuePropertyName);
            }
            get
            {
                return _analyzeColumnValue;
            }
        }

        public const string PreColumnValuePropertyName = "PreColumnValue";
        private double _preColumnValue;
        [AssignedParameter(Alias = "PreColumnValue")]
        public double PreColumnValue
        {
            set
            {
                SetProperty(ref _preColumnValue, value, PreColumnValuePropertyName);
            }
            get
            {
                return _preColumnValue;
            }
        }

        public const string GasSaverPropertyName = "GasSaver";
        private bool _gasSaver;
        [AssignedParameter(Alias = "GasSaver")]
        public bool GasSaver
        {
            set
            {
                SetProperty(ref _gasSaver, value, GasSaverPropertyName);
            }
            get
            {
                return _gasSaver;
            }
        }

        public const string GasSaverFlowPropertyName = "GasSaverFlow";
        private double _gasSaverFlow;
        [AssignedParameter(Alias = "GasSaverFlow")]
        public double GasSaverFlow
        {
            set
            {
                SetProperty(ref _gasSaverFlow, value, GasSaverFlowPropertyName);
            }
            get
            {
                return _gasSaverFlow;
            }
        }

        public const string GasSaverTimePropertyName = "GasSaverTime";
        private double _gasSaverTime;
        [AssignedParameter(Alias = "GasSaverTime")]
        public double GasSaverTime
        {
            set
            {
                SetProperty(ref _gasSaverTime, value, GasSaverTimePropertyName);
            }
            get
            {
                return _gasSaverTime;
            }
        }

        public const string SeptumPurgePropertyName = "SeptumPurge";
        private double _septumPurge;
        /// <summary>
        /// Mapped to the working-pattern packet's SeptumPurgeFlow field, not to the extend packet's
        /// PurgeFlow, which the SeptumPurgeFlow property carries.
        /// </summary>
        [AssignedParameter(Alias = "SeptumPurge")]
        public double SeptumPurge
        {
            set
            {
                SetProperty(ref _septumPurge, value, SeptumPurgePropertyName);
            }
            get
            {
                return _septumPurge;
            }
        }

        public const string PFSPropertyName = "PFS";
        private double _pfs;
        [AssignedParameter(Alias = "PFS")]
        public double PFS
        {
            set
            {
                SetProperty(ref _pfs, value, PFSPropertyName);
            }
            get
            {
                return _pfs;
            }
        }

        public const string SplitPropertyName = "Split";
        private bool _split;
        /// <summary>
        /// Also affects TotalFlowStatus: in Flow mode, a split inlet makes a total-flow status of 1
        /// count as out of norm.
        /// </summary>
        [AssignedParameter(Alias = "Split")]
        public bool Split
        {
            set
            {
                SetProperty(ref _split, value, SplitPropertyName);
            }
            get
            {
                return _split;
            }
        }

        public const string SplitRatioPropertyName = "SplitRatio";
        private double _splitRatio;
        [AssignedParameter(Alias = "SplitRatio")]
        public double SplitRatio
        {
            set
            {
                SetProperty(ref _splitRatio, value, SplitRatioPropertyName);
            }
            get
            {
                return _splitRatio;
            }
        }

        public const string SeptumPurgeModePropertyName = "SeptumPurgeMode";
        private SeptumPurgeMode _septumPurgeMode;
        [AssignedParameter(Alias = "SeptumPurgeMode")]
        public SeptumPurgeMode SeptumPurgeMode
        {
            set
            {
                SetProperty(ref _septumPurgeMode, value, SeptumPurgeModePropertyName);
            }
            get
            {
                return _septumPurgeMode;
            }
        }

        public const string SeptumPurgeTimePropertyName = "SeptumPurgeTime";
        private double _septumPurgeTime;
        [AssignedParameter(Alias = "SeptumPurgeTime")]
        public double SeptumPurgeTime
        {
            set
            {
                SetProperty(ref _septumPurgeTime, value, SeptumPurgeTimePropertyName);
            }
            get
            {
                return _septumPurgeTime;
            }
        }

        public const string SeptumPurgeFlowPropertyName = "SeptumPurgeFlow";
        private double _septumPurgeFlow;
        [AssignedParameter(Alias = "SeptumPurgeFlow")]
        public double SeptumPurgeFlow
        {
            set
            {
                SetProperty(ref _septumPurgeFlow, value, SeptumPurgeFlowPropertyName);
            }
            get
            {
                return _septumPurgeFlow;
            }
        }

        public const string TargetPFSPropertyName = "TargetPFS";
        private double _targetPfs;
        /// <summary>
        /// Takes the status packet's TargetValue unfiltered, while the controlled properties below
        /// take it only in their matching mode.
        /// </summary>
        [ControlledParameter(Alias = "TargetPFS")]
        public double TargetPFS
        {
            set
            {
                SetProperty(ref _targetPfs, value, TargetPFSPropertyName);
            }
            get
            {
                return _targetPfs;
            }
        }

        public const string ColumnPressureMeasuredPropertyName = "ColumnPressureMeasured";
        private double _columnPressureMeasured;
        /// <summary>
        /// Held in PressureUnit, converted from the kPa value the status packet reports. This and
        /// the other measured values assign the field and raise the change notice directly on every
        /// write, without going through SetProperty.
        /// </summary>
        [MeasuredParameter(Alias = "ColumnPressure")]
        public double ColumnPressureMeasured
        {
            set
            {
                _columnPressureMeasured = value;
                RaisePropertyChanged(ColumnPressureMeasuredPropertyName);
            }
            get
            {
                return _columnPressureMeasured;
            }
        }

        public const string ColumnPressureControlledPropertyName = "ColumnPressureControlled";
        private double _columnPressureControlled;
        /// <summary>
        /// Shares the ColumnPressure alias with the measured value and the out-of-norm flag. It
        /// holds the target in PressureUnit in Pressure mode and NaN otherwise.
        /// </summary>
        [ControlledParameter(Alias = "ColumnPressure")]
        public double ColumnPressureControlled
        {
            set
            {
                SetProperty(ref _columnPressureControlled, value, ColumnPressureControlledPropertyName);
            }
            get
            {
                return _columnPressureControlled;
            }
        }

        public const string ColumnPressureOutOfNormPropertyName = "ColumnPressureOutOfNorm";
        private bool _columnPressureOutOfNorm;
        /// <summary>
        /// The ColumnPressureStatus setter sets this to true only for status 1 in Pressure mode.
        /// </summary>
        [WarningParameter(Alias = "ColumnPressure")]
        public bool ColumnPressureOutOfNorm
        {
            set
            {
                SetProperty(ref _columnPressureOutOfNorm, value, ColumnPressureOutOfNormPropertyName);
            }
            get
            {
                return _columnPressureOutOfNorm;
            }
        }

        public const string ColumnFlowMeasuredPropertyName = "ColumnFlowMeasured";
        private double _columnFlowMeasured;
        [MeasuredParameter(Alias = "ColumnFlow")]
        public double ColumnFlowMeasured
        {
            set
            {
                _columnFlowMeasured = value;
                RaisePropertyChanged(ColumnFlowMeasuredPropertyName);
            }
            get
            {
                return _columnFlowMeasured;
            }
        }

        public const string ColumnFlowControlledPropertyName = "ColumnFlowControlled";
        private double _columnFlowControlled;
        /// <summary>
        /// Within this class, only the status packet map writes it, and that map stores NaN.
        /// </summary>
        [ControlledParameter(Alias = "ColumnFlow")]
        public double ColumnFlowControlled
        {
            set
            {
                _columnFlowControlled = value;
                RaisePropertyChanged(ColumnFlowControlledPropertyName);
            }
            get
            {
                return _columnFlowControlled;
            }
        }

        public const string ColumnFlowOutOfNormPropertyName = "ColumnFlowOutOfNorm";
        private bool _columnFlowOutOfNorm;
        [WarningParameter(Alias = "ColumnFlow")]
        public bool ColumnFlowOutOfNorm
        {
            set
            {
                _columnFlowOutOfNorm = value;
                RaisePropertyChanged(ColumnFlowOutOfNormPropertyName);
            }
            get
            {
                return _columnFlowOutOfNorm;
            }
        }

        public const string FlowMeasuredPropertyName = "FlowMeasured";
        private double _flowMeasured;
        [MeasuredParameter(Alias = "FlowMeasured")]
        public double FlowMeasured
        {
            set
            {
                _flowMeasured = value;
                RaisePropertyChanged(FlowMeasuredPropertyName);
            }
            get
            {
                return _flowMeasured;
            }
        }

        public const string SeptumPurgeMeasuredPropertyName = "SeptumPurgeMeasured";
        private double _septumPurgeMeasured;
        [MeasuredParameter(Alias = "SeptumPurgeMeasured")]
        public double SeptumPurgeMeasured
        {
            set
            {
                _septumPurgeMeasured = value;
                RaisePropertyChanged(SeptumPurgeMeasuredPropertyName);
            }
            get
            {
                return _septumPurgeMeasured;
            }
        }

        public const string CapSplitStatusPropertyName = "CapSplitStatus";
        private InletType _capSplitStatus;
        /// <summary>
        /// The inlet state reported by the status packet, using the same InletType values that
        /// Split is converted to and from.
        /// </summary>
        [MeasuredParameter(Alias = "CapSplitStatus")]
        public InletType CapSplitStatus
        {
            set
            {
                _capSplitStatus = value;
                RaisePropertyChanged(CapSplitStatusPropertyName);
            }
            get
            {
                return _capSplitStatus;
            }
        }

        public const string TotalFlowPropertyName = "TotalFlow";
        private double _totalFlow;
        [MeasuredParameter(Alias = "TotalFlow")]
        public double TotalFlow
        {
            set
            {
                _totalFlow = value;
                RaisePropertyChanged(TotalFlowPropertyName);
            }
            get
            {
                return _totalFlow;
            }
        }

        public const string TotalFlowOutOfNormPropertyName = "TotalFlowOutOfNorm";
        private bool _totalFlowOutOfNorm;
        /// <summary>
        /// Written by the TotalFlowStatus setter and read by IsReady.
        /// </summary>
        [WarningParameter(Alias = "TotalFlow")]
        public bool TotalFlowOutOfNorm
        {
            set
            {
                SetProperty(ref _totalFlowOutOfNorm, value, TotalFlowOutOfNormPropertyName);
            }
            get
            {
                return _totalFlowOutOfNorm;
            }
        }

        public const string MakeUpFlowMeasuredPropertyName = "MakeUpFlowMeasured";
        private double _makeUpFlowMeasured;
        [MeasuredParameter(Alias = "MakeUpFlowMeasured")]
        public double MakeUpFlowMeasured
        {
            set
            {
                _makeUpFlowMeasured = value;
                RaisePropertyChanged(MakeUpFlowMeasuredPropertyName);
            }
            get
            {
                return _makeUpFlowMeasured;
            }
        }

        public const string H2FlowMeasuredPropertyName = "H2FlowMeasured";
        private double _h2FlowMeasured;
        [MeasuredParameter(Alias = "H2FlowMeasured")]
        public double H2FlowMeasured
        {
            set
            {
                _h2FlowMeasured = value;
                RaisePropertyChanged(H2FlowMeasuredPropertyName);
            }
            get
            {
                return _h2FlowMeasured;
            }
        }

        public const string AirFlowMeasuredPropertyName = "AirFlowMeasured";
        private double _airFlowMeasured;
        [MeasuredParameter(Alias = "AirFlowMeasured")]
        public double AirFlowMeasured
        {
            set
            {
                _airFlowMeasured = value;
                RaisePropertyChanged(AirFlowMeasuredPropertyName);
            }
            get
            {
                return _airFlowMeasured;
            }
        }

        public const string AnalyseColumnPressureMeasuredPropertyName = "AnalyseColumnPressureMeasured";
        private double _analyseColumnPressureMeasured;
        [MeasuredParameter(Alias = "AnalyseColumnPressureMeasured")]
        public double AnalyseColumnPressureMeasured
        {
            set
            {
                _analyseColumnPressureMeasured = value;
                RaisePropertyChanged(AnalyseColumnPressureMeasuredPropertyName);
            }
            get
            {
                return _analyseColumnPressureMeasured;
            }
        }

        public const string PreColumnPressureMeasuredPropertyName = "PreColumnPressureMeasured";
        private double _preColumnPressureMeasured;
        [MeasuredParameter(Alias = "PreColumnPressureMeasured")]
        public double PreColumnPressureMeasured
        {
            set
            {
                _preColumnPressureMeasured = value;
                RaisePropertyChanged(PreColumnPressureMeasuredPropertyName);
            }
            get
            {
                return _preColumnPressureMeasured;
            }
        }

        public const string AnalyseColumnFlowMeasuredPropertyName = "AnalyseColumnFlowMeasured";
        private double _analyseColumnFlowMeasured;
        [MeasuredParameter(Alias = "AnalyseColumnFlowMeasured")]
        public double AnalyseColumnFlowMeasured
        {
            set
            {
                _analyseColumnFlowMeasured = value;
                RaisePropertyChanged(AnalyseColumnFlowMeasuredPropertyName);
            }
            get
            {
                return _analyseColumnFlowMeasured;
            }
        }

        public const string ColumnLinearSpeedMeasuredPropertyName = "ColumnLinearSpeedMeasured";
        private double _columnLinearSpeedMeasured;
        [MeasuredParameter(Alias = "ColumnLinearSpeed")]
        public double ColumnLinearSpeedMeasured
        {
            set
            {
                _columnLinearSpeedMeasured = value;
                RaisePropertyChanged(ColumnLinearSpeedMeasuredPropertyName);
            }
            get
            {
                return _columnLinearSpeedMeasured;
            }
        }

        public const string TargetTotalFlowPropertyName = "TargetTotalFlow";
        private double _targetTotalFlow;
        /// <summary>
        /// Filled from _gasStatusNotificationPacket1 and grouped with TotalFlow and
        /// TotalFlowOutOfNorm under the TotalFlow alias.
        /// </summary>
        [ControlledParameter(Alias = "TotalFlow")]
        public double TargetTotalFlow
        {
            set
            {
                _targetTotalFlow = value;
                RaisePropertyChanged(TargetTotalFlowPropertyName);
            }
            get
            {
                return _targetTotalFlow;
            }
        }

        public const string CapLinearSpeedPropertyName = "CapLinearSpeed";
        private double _capLinearSpeed;
        [MeasuredParameter(Alias = "CapLinearSpeed")]
        public double CapLinearSpeed
        {
            set
            {
                _capLinearSpeed = value;
                RaisePropertyChanged(CapLinearSpeedPropertyName);
            }
            get
            {
                return _capLinearSpeed;
            }
        }

        public const string CapLinearSpeedControlledPropertyName = "CapLinearSpeedControlled";
        private double _capLinearSpeedControlled;
        /// <summary>
        /// NaN unless GasMode was LinearSpeed when the last TargetValue arrived.
        /// </summary>
        [ControlledParameter(Alias = "CapLinearSpeed")]
        public double CapLinearSpeedControlled
        {
            set
            {
                _capLinearSpeedControlled = value;
                RaisePropertyChanged(CapLinearSpeedControlledPropertyName);
            }
            get
            {
                return _capLinearSpeedControlled;
            }
        }

        public const string CapLinearSpeedOutOfNormPropertyName = "CapLinearSpeedOutOfNorm";
        private bool _capLinearSpeedOutOfNorm;
        [WarningParameter(Alias = "CapLinearSpeed")]
        public bool CapLinearSpeedOutOfNorm
        {
            set
            {
                SetProperty(ref _capLinearSpeedOutOfNorm, value, CapLinearSpeedOutOfNormPropertyName);
            }
            get
            {
                return _capLinearSpeedOutOfNorm;
            }
        }

        public const string ColumnPressureStatusPropertyName = "ColumnPressureStatus";
        private int _columnPressureStatus;
        [MeasuredParameter(Alias = "ColumnPressureStatus")]
        public int ColumnPressureStatus
        {
            set
            {
                _columnPressureStatus = value;
                RaisePropertyChanged(ColumnPressureStatusPropertyName);
                // Both flags are derived when a status arrives, from the GasMode at that moment; a
                // later change of GasMode leaves them as they are until the next status. Example:
                // status 1 in Pressure mode sets ColumnPressureOutOfNorm and clears
                // CapLinearSpeedOutOfNorm, while status 1 in Flow mode clears both.
                ColumnPressureOutOfNorm = GasMode == GasMode.Pressure && value == 1;
                CapLinearSpeedOutOfNorm = GasMode == GasMode.LinearSpeed && value == 1;
            }
            get
            {
                return _columnPressureStatus;
            }
        }

        public const string TotalFlowStatusPropertyName = "TotalFlowStatus";
        private int _totalFlowStatus;
        [MeasuredParameter(Alias = "TotalFlowStatus")]
        public int TotalFlowStatus
        {
            set
            {
                _totalFlowStatus = value;
                RaisePropertyChanged(TotalFlowStatusPropertyName);
                // A status of 1 counts only in TotalFlow mode, or in Flow mode with Split on. For
                // example, status 1 in Flow mode with Split false clears the flag, and any value
                // other than 1 clears it as well.
                TotalFlowOutOfNorm = (GasMode == GasMode.TotalFlow || (GasMode == GasMode.Flow && Split)) && value == 1;
            }
            get
            {
                return _totalFlowStatus;
            }
        }

        public const string SeptumPurgeStatusPropertyName = "SeptumPurgeStatus";
        private int _septumPurgeStatus;
        [MeasuredParameter(Alias = "SeptumPurgeStatus")]
        public int SeptumPurgeStatus
        {
            set
            {
                // This and the remaining status codes are stored and announced only; unlike the
                // two above, they set no flag and do not affect IsReady.
                _septumPurgeStatus = value;
                RaisePropertyChanged(SeptumPurgeStatusPropertyName);
            }
            get
            {
                return _septumPurgeStatus;
            }
        }

        public const string MakeupFlowStatusPropertyName = "MakeupFlowStatus";
        private int _makeupFlowStatus;
        [MeasuredParameter(Alias = "MakeupFlowStatus")]
        public int MakeupFlowStatus
        {
            set
            {
                _makeupFlowStatus = value;
                RaisePropertyChanged(MakeupFlowStatusPropertyName);
            }
            get
            {
                return _makeupFlowStatus;
            }
        }

        public const string H2FlowStatusPropertyName = "H2FlowStatus";
        private int _h2FlowStatus;
        [MeasuredParameter(Alias = "H2FlowStatus")]
        public int H2FlowStatus
        {
            set
            {
                _h2FlowStatus = value;
                RaisePropertyChanged(H2FlowStatusPropertyName);
            }
            get
            {
                return _h2FlowStatus;
            }
        }

        public const string AirFlowStatusPropertyName = "AirFlowStatus";
        private int _airFlowStatus;
        [MeasuredParameter(Alias = "AirFlowStatus")]
        public int AirFlowStatus
        {
            set
            {
                _airFlowStatus = value;
                RaisePropertyChanged(AirFlowStatusPropertyName);
            }
            get
            {
                return _airFlowStatus;
            }
        }

        public const string AnalyzeColumnPressureStatusPropertyName = "AnalyzeColumnPressureStatus";
        private int _analyzeColumnPressureStatus;
        [MeasuredParameter(Alias = "AnalyzeColumnPressureStatus")]
        public int AnalyzeColumnPressureStatus
        {
            set
            {
                _analyzeColumnPressureStatus = value;
                RaisePropertyChanged(AnalyzeColumnPressureStatusPropertyName);
            }
            get
            {
                return _analyzeColumnPressureStatus;
            }
        }

        public const string AnalyzeColumnFlowStatusPropertyName = "AnalyzeColumnFlowStatus";
        private int _analyzeColumnFlowStatus;
        [MeasuredParameter(Alias = "AnalyzeColumnFlowStatus")]
        public int AnalyzeColumnFlowStatus
        {
            set
            {
                _analyzeColumnFlowStatus = value;
                RaisePropertyChanged(AnalyzeColumnFlowStatusPropertyName);
            }
            get
            {
                return _analyzeColumnFlowStatus;
            }
        }

        public const string PreColumnPressureStatusPropertyName = "PreColumnPressureStatus";
        private int _preColumnPressureStatus;
        [MeasuredParameter(Alias = "PreColumnPressureStatus")]
        public int PreColumnPressureStatus
        {
            set
            {
                _preColumnPressureStatus = value;
                RaisePropertyChanged(PreColumnPressureStatusPropertyName);
            }
            get
            {
                return _preColumnPressureStatus;
            }
        }

        public const string PressureStatusPropertyName = "PressureStatus";
        private int _pressureStatus;
        [MeasuredParameter(Alias = "PressureStatus")]
        public int PressureStatus
        {
            set
            {
                _pressureStatus = value;
                RaisePropertyChanged(PressureStatusPropertyName);
            }
            get
            {
                return _pressureStatus;
            }
        }

        public const string FlowStatusPropertyName = "FlowStatus";
        private int _flowStatus;
        [MeasuredParameter(Alias = "FlowStatus")]
        public int FlowStatus
        {
            set
            {
                _flowStatus = value;
                RaisePropertyChanged(FlowStatusPropertyName);
            }
            get
            {
                return _flowStatus;
            }
        }

        public const string CoolingFlowPropertyName = "CoolingFlow";
        private double _coolingFlow;
        /// <summary>
        /// Read by Cooling as the single setpoint it places at the start of Iso.
        /// </summary>
        [AssignedParameter(Alias = "CoolingFlow")]
        public double CoolingFlow
        {
            set
            {
                SetProperty(ref _coolingFlow, value, CoolingFlowPropertyName);
            }
            get
            {
                return _coolingFlow;
            }
        }
    }
}
