/*
 * Keeps one autosampler's settings and readings as bindable properties and keeps them in step with
 * the protocol packets exchanged for that unit. The constructor builds the packets, hooks each
 * one's Updated event to PacketUpdated, and registers in a PropertyMapper, grouped by packet,
 * links that pair a property here with a field of that packet. When a packet raises Updated,
 * PacketUpdated runs ToOwner on that packet's group; TransferConfig and TransferMode run ToMember
 * on their groups before yielding packets. The ten volumes A0 to W3 are fed by two incoming
 * packets and sent out as ten freshly built packets.
 */
using System;
using System.Collections.Generic;

using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia.Model
{
    /// <summary>
    /// Implements INamedDevice on top of NotifyPropertyChanged, so one object is both a named
    /// device with Id and Number and a source of bindable values. Most properties marked
    /// AssignedParameter are linked to setup packets, most marked MeasuredParameter are linked to
    /// notification packets, and A0 to W3 carry no attribute. Every settable property from
    /// SyringeType to W3 stores through SetProperty from the base class, with its backing field
    /// declared in the regions at the end of the class.
    /// </summary>
    public class Autosampler : NotifyPropertyChanged, INamedDevice
    {
        /// <summary>
        /// The enum value identifying this unit. It is stamped on most packets in the constructor,
        /// stamped again on each solvent or waste packet TransferMode builds, and converted into
        /// the one-based Number.
        /// </summary>
        private readonly AutoSamplerNumber _autoSamplerNumber;

        private readonly AutosamplerType _autosamplerType;

        /// <summary>
        /// Carries the syringe type and the four depths. It is the only packet TransferConfig
        /// yields, and the only one whose handler Dispose removes.
        /// </summary>
        private readonly AsBasicSetupPacket _asBasicSetupPacket;

        /// <summary>
        /// Each update of this packet carries one slot number and one volume, and the maps
        /// registered for it move that volume into just the matching property of A0 to W3. Outgoing
        /// volumes never go through this instance; TransferMode builds new packets of the same type
        /// instead.
        /// </summary>
        private readonly AsSolventWastePacketFL1092T _solventWaste1092TPacket;

        /// <summary>
        /// Created without an Autosampler number and with no maps registered; it is only subscribed
        /// to Updated and listed in Packets.
        /// </summary>
        private readonly AsSolventWastePacketFL1092C _solventWaste1092CPacket;

        /// <summary>
        /// The four method setup packets split the method parameters between them; TransferMode
        /// runs ToMember on all four and yields them in the order 23, 24, 25, 26.
        /// </summary>
        private readonly AsMethodSetup23 _asMethodSetup23;

        private readonly AsMethodSetup24 _asMethodSetup24;

        private readonly AsMethodSetup25 _asMethodSetup25;

        private readonly AsMethodSetupPacket26 _asMethodSetup26;

        /// <summary>
        /// Sequence range and count settings; TransferMode sends it right after the four method
        /// setup packets.
        /// </summary>
        private readonly AsSequenceSetupPacket _sequenceSetupPacket;

        /// <summary>
        /// Like the 1092C packet, created without an Autosampler number and with no maps
        /// registered.
        /// </summary>
        private readonly AsCalibrationPacket _calibrationPacket;

        /// <summary>
        /// Source of RunningStatus, both alarm statuses, the three sample counters and
        /// CurrentTemperature.
        /// </summary>
        private readonly AsStatusNotification _statusNotificationPacket;

        /// <summary>
        /// Stamped with the autosampler number but given no maps; it is subscribed and listed in
        /// Packets only.
        /// </summary>
        private readonly AsActionNotificationPacket _asActionNotificationPacket;

        /// <summary>
        /// The one packet this class does not create: the instance comes from the constructor
        /// argument, so its lifetime and any sharing with other objects are decided by the caller.
        /// </summary>
        private readonly AsSequenceStatusNotificationPacket _sequenceStatusNotificationPacket;

        /// <summary>
        /// Carries all ten volumes in one update, unlike the 1092T packet, which carries a single
        /// slot per update.
        /// </summary>
        private readonly SolventWasteStatusNotificationPacket _solventWasteStatusNotificationPacket;

        private readonly AsGetConfigurationInformation _getConfigurationInformation;

        /// <summary>
        /// Registry of property links keyed by packet instance: mapper[packet] returns the group
        /// for that packet, AddMap adds a link to it, and ToOwner or ToMember apply the group as a
        /// whole. The key must be the very instance that raises Updated, because PacketUpdated
        /// looks the group up by sender.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();

        /// <summary>
        /// Builds the packets, stamps most of them with the autosampler number, attaches
        /// PacketUpdated and registers the links. Each AddMap call takes the property getter, the
        /// property setter, the packet field getter and the packet field setter, in that order.
        /// Every unit conversion between property and packet lives inside these setter lambdas, so
        /// changing a packet field's width or scale means editing the matching lambda here.
        /// FlatParams is created last, after every link exists.
        /// </summary>
        public Autosampler(Instrument instrument, AutoSamplerNumber autoSamplerNumber, AutosamplerType autosamplerType, AsSequenceStatusNotificationPacket sequenceStatusNotificationPacket)
        {
            _autoSamplerNumber = autoSamplerNumber;

            _autosamplerType = autosamplerType;

            // Turns the zero-based enum value into a one-based number: an enum member with value 0
            // gives Number 1, value 1 gives Number 2.
            Number = (int)autoSamplerNumber + 1;

            // The Autosampler number is set once here; none of the links below include it, so the
            // packet keeps identifying this unit whatever values flow through it.
            _asBasicSetupPacket = new AsBasicSetupPacket
                                    {
                                        Autosampler = autoSamplerNumber
                                    };

            // PacketUpdated is shared by all subscribed packets and tells them apart only by
            // sender, which is why each packet's links are registered under that same instance.
            _asBasicSetupPacket.Updated += PacketUpdated;

            // SyringeType passes through unchanged in both directions; no conversion is needed
            // because both sides use the same type.
            _mapper[_asBasicSetupPacket].AddMap(() => SyringeType,
                                                type => SyringeType = type,
                                                () => _asBasicSetupPacket.SyringeType,
                                                type => _asBasicSetupPacket.SyringeType = type);

            // SamplingDepth is a signed int here and an unsigned byte in the packet. Toward the
            // packet the int is cast to sbyte and reinterpreted as byte, so -5 becomes 251; back
            // from the packet, 251 is reinterpreted as sbyte -5 and widened to int. In an
            // unchecked context only the low eight bits survive the first cast, so 300 goes out as
            // 44 and -200 goes out as 56.
            _mapper[_asBasicSetupPacket].AddMap(() => ToByte((sbyte)SamplingDepth),
                                                d => SamplingDepth = ToSByte(d),
                                                () => _asBasicSetupPacket.SamplingDepth,
                                                d => _asBasicSetupPacket.SamplingDepth = d);

            // The packet setter narrows with a byte cast, so values above 255 wrap: 260 is sent as
            // 4. Values read from the packet reach the property without conversion.
            _mapper[_asBasicSetupPacket].AddMap(() => InjectionDepth,
                                                d => InjectionDepth = d,
                                                () => _asBasicSetupPacket.InjectionDepth,
                                                d => _asBasicSetupPacket.InjectionDepth = (byte)d);

            // The packet holds solvent depth in tenths as a ushort while the property holds whole
            // units: 125 from the packet becomes 12.5, and 12.5 goes back as 125. The outgoing
            // cast truncates instead of rounding, so 12.57 goes out as 125, and a product that
            // lands a hair below a whole number in floating point loses a tenth.
            _mapper[_asBasicSetupPacket].AddMap(() => SolventDepth,
                                                d => SolventDepth = d / 10.0,
                                                () => _asBasicSetupPacket.SolventDepth,
                                                d => _asBasicSetupPacket.SolventDepth = (ushort)(d * 10));

            // Same tenths scaling as SolventDepth: a packet value of 40 becomes 4.0, and 4.06 is
            // sent as 40.
            _mapper[_asBasicSetupPacket].AddMap(() => WasteDepth,
                                                d => WasteDepth = d / 10.0,
                                                () => _asBasicSetupPacket.WasteDepth,
                                                d => _asBasicSetupPacket.WasteDepth = (ushort)(d * 10));

            // Stamped with the autosampler number; the slot number and volume come in with each
            // update.
            _solventWaste1092TPacket = new AsSolventWastePacketFL1092T
            {
                Autosampler = autoSamplerNumber
            };

            _solventWaste1092TPacket.Updated += PacketUpdated;

            // Each slot getter returns the packet's volume only when the packet's slot matches;
            // otherwise it returns that slot's own current value, so feeding getter results to the
            // setters leaves the nine unmatched slots as they were. The packet setter is empty.
            // This first map tests against the literal 0, which C# converts to any enum type,
            // while the other nine name an enum member.
            _mapper[_solventWaste1092TPacket].AddMap(() => A0,
                                                       d => A0 = d,
                                                       () => _solventWaste1092TPacket.SolventWasteNo == 0
                                                                 ? _solventWaste1092TPacket.SolventWasteVolume
                                                                 : A0,
                                                       d => { });

            // For example, an update with slot A1 and volume 3.5 sets A1 to 3.5, while the getters
            // for A0, A2, B0 to B2 and W0 to W3 see no match and return their current values.
            _mapper[_solventWaste1092TPacket].AddMap(() => A1,
                                                       d => A1 = d,
                                                       () => _solventWaste1092TPacket.SolventWasteNo == SolventWasteNo.A1
                                                                 ? _solventWaste1092TPacket.SolventWasteVolume
                                                                 : A1,
                                                       d => { });

            _mapper[_solventWaste1092TPacket].AddMap(() => A2,
                                                       d => A2 = d,
                                                       () => _solventWaste1092TPacket.SolventWasteNo == SolventWasteNo.A2
                                                                 ? _solventWaste1092TPacket.SolventWasteVolume
                                                                 : A2,
                                                       d => { });

            // The B slots follow the same test, each against its own enum member.
            _mapper[_solventWaste1092TPacket].AddMap(() => B0,
                                                       d => B0 = d,
                                                       () => _solventWaste1092TPacket.SolventWasteNo == SolventWasteNo.B0
                                                                 ? _solventWaste1092TPacket.SolventWasteVolume
                                                                 : B0,
                                                       d => { });

            _mapper[_solventWaste1092TPacket].AddMap(() => B1,
                                                       d => B1 = d,
                                                       () => _solventWaste1092TPacket.SolventWasteNo == SolventWasteNo.B1
                                                                 ? _solventWaste1092TPacket.SolventWasteVolume
                                                                 : B1,
                                                       d => { });

            _mapper[_solventWaste1092TPacket].AddMap(() => B2,
                                                       d => B2 = d,
                                                       () => _solventWaste1092TPacket.SolventWasteNo == SolventWasteNo.B2
                                                                 ? _solventWaste1092TPacket.SolventWasteVolume
                                                                 : B2,
                                                       d => { });

            // The four W slots complete the ten; a packet slot matching none of the ten members
            // changes no property.
            _mapper[_solventWaste1092TPacket].AddMap(() => W0,
                                                       d => W0 = d,
                                                       () => _solventWaste1092TPacket.SolventWasteNo == SolventWasteNo.W0
                                                                 ? _solventWaste1092TPacket.SolventWasteVolume
                                                                 : W0,
                                                       d => { });

            _mapper[_solventWaste1092TPacket].AddMap(() => W1,
                                                       d => W1 = d,
                                                       () => _solventWaste1092TPacket.SolventWasteNo == SolventWasteNo.W1
                                                                 ? _solventWaste1092TPacket.SolventWasteVolume
                                                                 : W1,
                                                       d => { });

            _mapper[_solventWaste1092TPacket].AddMap(() => W2,
                                                       d => W2 = d,
                                                       () => _solventWaste1092TPacket.SolventWasteNo == SolventWasteNo.W2
                                                                 ? _solventWaste1092TPacket.SolventWasteVolume
                                                                 : W2,
                                                       d => { });

            _mapper[_solventWaste1092TPacket].AddMap(() => W3,
                                                       d => W3 = d,
                                                       () => _solventWaste1092TPacket.SolventWasteNo == SolventWasteNo.W3
                                                                 ? _solventWaste1092TPacket.SolventWasteVolume
                                                                 : W3,
                                                       d => { });

            // No Autosampler number is set and no links are registered for it. Its Updated event
            // still reaches PacketUpdated, which looks up a group that holds nothing added here.
            _solventWaste1092CPacket = new AsSolventWastePacketFL1092C();

            _solventWaste1092CPacket.Updated += PacketUpdated;

            // Wash counts, wash volumes and plunger settings are ints here and single bytes in the
            // packet; every packet setter in this group narrows with a byte cast.
            _asMethodSetup23 = new AsMethodSetup23
                               {
                                   Autosampler = autoSamplerNumber
                               };
            _asMethodSetup23.Updated += PacketUpdated;

            // A MethodNumber of 256 would be sent as 0 after the byte cast, since only the low
            // eight bits remain.
            _mapper[_asMethodSetup23].AddMap(() => MethodNumber,
                                             i => MethodNumber = i,
                                             () => _asMethodSetup23.MethodNumber,
                                             i => _asMethodSetup23.MethodNumber = (byte)i);

            _mapper[_asMethodSetup23].AddMap(() => SolventAPrewashes,
                                             i => SolventAPrewashes = i,
                                             () => _asMethodSetup23.SolventAPrewashes,
                                             i => _asMethodSetup23.SolventAPrewashes = (byte)i);

            _mapper[_asMethodSetup23].AddMap(() => SolventAPostWashes,
                                             i => SolventAPostWashes = i,
                                             () => _asMethodSetup23.SolventAPostwashes,
                                             i => _asMethodSetup23.SolventAPostwashes = (byte)i);

            // Wash volume is a plain whole number, unlike SolventDepth: no scaling is applied, so
            // 300 goes out as 44.
            _mapper[_asMethodSetup23].AddMap(() => SolventAWashVolume,
                                             i => SolventAWashVolume = i,
                                             () => _asMethodSetup23.SolventAWashVolume,
                                             i => _asMethodSetup23.SolventAWashVolume = (byte)i);

            _mapper[_asMethodSetup23].AddMap(() => SolventBPreWashes,
                                             i => SolventBPreWashes = i,
                                             () => _asMethodSetup23.SolventBPrewashes,
                                             i => _asMethodSetup23.SolventBPrewashes = (byte)i);

            _mapper[_asMethodSetup23].AddMap(() => SolventBPostWashes,
                                             i => SolventBPostWashes = i,
                                             () => _asMethodSetup23.SolventBPostwashes,
                                             i => _asMethodSetup23.SolventBPostwashes = (byte)i);

            _mapper[_asMethodSetup23].AddMap(() => SolventBWashVolume,
                                             i => SolventBWashVolume = i,
                                             () => _asMethodSetup23.SolventBWashVolume,
                                             i => _asMethodSetup23.SolventBWashVolume = (byte)i);

            _mapper[_asMethodSetup23].AddMap(() => SampleWashes,
                                             i => SampleWashes = i,
                                             () => _asMethodSetup23.SampleWashes,
                                             i => _asMethodSetup23.SampleWashes = (byte)i);

            _mapper[_asMethodSetup23].AddMap(() => SampleWashVolume,
                                             i => SampleWashVolume = i,
                                             () => _asMethodSetup23.SampleWashVolume,
                                             i => _asMethodSetup23.SampleWashVolume = (byte)i);
            
            // Plunger count and volume are byte-narrowed like the wash settings above them.
            _mapper[_asMethodSetup23].AddMap(() => PlungerTimes,
                                             i => PlungerTimes = i,
                                             () => _asMethodSetup23.PlungerTimes,
                                             i => _asMethodSetup23.PlungerTimes = (byte)i);

            _mapper[_asMethodSetup23].AddMap(() => PlungerVolume,
                                             i => PlungerVolume = i,
                                             () => _asMethodSetup23.PlungerVolume,
                                             i => _asMethodSetup23.PlungerVolume = (byte)i);

            // Mixes narrowing and pass-through links: the delay and dwell times are cast to byte,
            // while injection mode, the three speeds and the L2 and L3 volumes are assigned
            // without conversion.
            _asMethodSetup24 = new AsMethodSetup24
                               {
                                   Autosampler = autoSamplerNumber
                               };

            _asMethodSetup24.Updated += PacketUpdated;

            _mapper[_asMethodSetup24].AddMap(() => ViscosityDelayTime,
                                             i => ViscosityDelayTime = i,
                                             () => _asMethodSetup24.ViscosityDelayTime,
                                             i => _asMethodSetup24.ViscosityDelayTime = (byte) i);

            _mapper[_asMethodSetup24].AddMap(() => PreInjectionDwell,
                                             i => PreInjectionDwell = i,
                                             () => _asMethodSetup24.PreInjectionDwell,
                                             i => _asMethodSetup24.PreInjectionDwell = (byte) i);

            _mapper[_asMethodSetup24].AddMap(() => PostInjectionDwell,
                                             i => PostInjectionDwell = i,
                                             () => _asMethodSetup24.PostInjectionDwell,
                                             i => _asMethodSetup24.PostInjectionDwell = (byte) i);

            // InjectionMode and the three Speed values pass through without any cast in either
            // direction.
            _mapper[_asMethodSetup24].AddMap(() => InjectionMode,
                                             i => InjectionMode = i,
                                             () => _asMethodSetup24.InjectionMode,
                                             i => _asMethodSetup24.InjectionMode = i);

            _mapper[_asMethodSetup24].AddMap(() => AspirationSpeed,
                                             i => AspirationSpeed = i,
                                             () => _asMethodSetup24.AspiratingSpeed,
                                             i => _asMethodSetup24.AspiratingSpeed = i);

            _mapper[_asMethodSetup24].AddMap(() => InjectionSpeed,
                                             i => InjectionSpeed = i,
                                             () => _asMethodSetup24.InjectionSpeed,
                                             i => _asMethodSetup24.InjectionSpeed = i);

            _mapper[_asMethodSetup24].AddMap(() => PlungerSpeed,
                                             i => PlungerSpeed = i,
                                             () => _asMethodSetup24.PlungerSpeed,
                                             i => _asMethodSetup24.PlungerSpeed = i);

            // L2Volume and L3Volume are doubles passed straight through, without the tenths
            // scaling used for SolventDepth and WasteDepth.
            _mapper[_asMethodSetup24].AddMap(() => L2Volume,
                                             i => L2Volume = i,
                                             () => _asMethodSetup24.L2Volume,
                                             i => _asMethodSetup24.L2Volume = i);

            _mapper[_asMethodSetup24].AddMap(() => L3Volume,
                                             i => L3Volume = i,
                                             () => _asMethodSetup24.L3Volume,
                                             i => _asMethodSetup24.L3Volume = i);

            // Airgap volumes; all four links assign values unchanged in both directions.
            _asMethodSetup25 = new AsMethodSetup25
                               {
                                   Autosampler = autoSamplerNumber
                               };

            _asMethodSetup25.Updated += PacketUpdated;

            _mapper[_asMethodSetup25].AddMap(() => AirgapVolume,
                                             i => AirgapVolume = i,
                                             () => _asMethodSetup25.AirgapVolume,
                                             i => _asMethodSetup25.AirgapVolume = i);

            _mapper[_asMethodSetup25].AddMap(() => L1AirgapVolume,
                                             i => L1AirgapVolume = i,
                                             () => _asMethodSetup25.L1AirgapVolume,
                                             i => _asMethodSetup25.L1AirgapVolume = i);

            _mapper[_asMethodSetup25].AddMap(() => L2AirgapVolume,
                                             i => L2AirgapVolume = i,
                                             () => _asMethodSetup25.L2AirgapVolume,
                                             i => _asMethodSetup25.L2AirgapVolume = i);

            _mapper[_asMethodSetup25].AddMap(() => L3AirgapVolume,
                                             i => L3AirgapVolume = i,
                                             () => _asMethodSetup25.L3AirgapVolume,
                                             i => _asMethodSetup25.L3AirgapVolume = i);

            // Mixing and heating settings, each narrowed to a byte on the way to the packet; a
            // HeatingTemperature of 300 would go out as 44.
            _asMethodSetup26 = new AsMethodSetupPacket26
                               {
                                   Autosampler = autoSamplerNumber
                               };

            _asMethodSetup26.Updated += PacketUpdated;

            _mapper[_asMethodSetup26].AddMap(() => MixingTime,
                                             i => MixingTime = i,
                                             () => _asMethodSetup26.MixingTime,
                                             i => _asMethodSetup26.MixingTime = (byte)i);

            _mapper[_asMethodSetup26].AddMap(() => HeatingTemperature,
                                             i => HeatingTemperature = i,
                                             () => _asMethodSetup26.HeatingTemperature,
                                             i => _asMethodSetup26.HeatingTemperature = (byte)i);

            _mapper[_asMethodSetup26].AddMap(() => HeatingTime,
                                             i => HeatingTime = i,
                                             () => _asMethodSetup26.HeatingTime,
                                             i => _asMethodSetup26.HeatingTime = (byte)i);


            // Sequence range and count values are narrowed to bytes; SampleVolume passes through
            // unconverted.
            _sequenceSetupPacket = new AsSequenceSetupPacket
                                   {
                                       Autosampler = autoSamplerNumber
                                   };

            _sequenceSetupPacket.Updated += PacketUpdated;

            _mapper[_sequenceSetupPacket].AddMap(() => TotalNumberOfSequence,
                                                 i => TotalNumberOfSequence = i,
                                                 () => _sequenceSetupPacket.TotalNumberOfSequence,
                                                 i => _sequenceSetupPacket.TotalNumberOfSequence = (byte)i);

            _mapper[_sequenceSetupPacket].AddMap(() => CurrentSequenceNumber,
                                                 i => CurrentSequenceNumber = i,
                                                 () => _sequenceSetupPacket.CurrentSequencNumber,
                                                 i => _sequenceSetupPacket.CurrentSequencNumber = (byte)i);

            _mapper[_sequenceSetupPacket].AddMap(() => FirstSample,
                                                 i => FirstSample = i,
                                                 () => _sequenceSetupPacket.FirstSample,
                                                 i => _sequenceSetupPacket.FirstSample = (byte)i);

            // FirstSample, LastSample and NumberOfSample are linked independently; nothing here
            // checks that FirstSample is not above LastSample or that NumberOfSample agrees with
            // the range.
            _mapper[_sequenceSetupPacket].AddMap(() => LastSample,
                                                 i => LastSample = i,
                                                 () => _sequenceSetupPacket.LastSample,
                                                 i => _sequenceSetupPacket.LastSample = (byte)i);

            _mapper[_sequenceSetupPacket].AddMap(() => NumberOfSample,
                                                 i => NumberOfSample = i,
                                                 () => _sequenceSetupPacket.NumberOfSample,
                                                 i => _sequenceSetupPacket.NumberOfSample = (byte)i);

            _mapper[_sequenceSetupPacket].AddMap(() => SampleVolume,
                                                 i => SampleVolume = i,
                                                 () => _sequenceSetupPacket.SampleVolume,
                                                 i => _sequenceSetupPacket.SampleVolume = i);

            // Created without an Autosampler number and with no links; it is subscribed and listed
            // in Packets only.
            _calibrationPacket = new AsCalibrationPacket();

            _calibrationPacket.Updated += PacketUpdated;

            // Readings from the device. This class never runs ToMember on this group, so only the
            // packet-to-property direction is applied, through PacketUpdated.
            _statusNotificationPacket = new AsStatusNotification
                                        {
                                            Autosampler = autoSamplerNumber
                                        };

            _statusNotificationPacket.Updated += PacketUpdated;

            _mapper[_statusNotificationPacket].AddMap(() => RunningStatus,
                                                      i => RunningStatus = i,
                                                      () => _statusNotificationPacket.RunningStatus,
                                                      i => _statusNotificationPacket.RunningStatus = i);

            _mapper[_statusNotificationPacket].AddMap(() => AlarmStatus,
                                                      i => AlarmStatus = i,
                                                      () => _statusNotificationPacket.AlarmStatus,
                                                      i => _statusNotificationPacket.AlarmStatus = i);

            _mapper[_statusNotificationPacket].AddMap(() => AlarmStatus150,
                                                      i => AlarmStatus150 = i,
                                                      () => _statusNotificationPacket.AlarmStatus150,
                                                      i => _statusNotificationPacket.AlarmStatus150 = i);

            // CurrentSampleNo and the two sample counters are narrowed with a byte cast when
            // written toward the packet.
            _mapper[_statusNotificationPacket].AddMap(() => CurrentSampleNo,
                                                      i => CurrentSampleNo = i,
                                                      () => _statusNotificationPacket.CurrentSampleNo,
                                                      i => _statusNotificationPacket.CurrentSampleNo = (byte)i);

            _mapper[_statusNotificationPacket].AddMap(() => FinishSampleTimes,
                                                      i => FinishSampleTimes = i,
                                                      () => _statusNotificationPacket.FinishSampleTimes,
                                                      i => _statusNotificationPacket.FinishSampleTimes = (byte)i);

            _mapper[_statusNotificationPacket].AddMap(() => ResidueSampleTimes,
                                                      i => ResidueSampleTimes = i,
                                                      () => _statusNotificationPacket.ResidueSampleTimes,
                                                      i => _statusNotificationPacket.ResidueSampleTimes = (byte)i);

            // CurrentTemperature is a double here but is cast to byte when written toward the
            // packet, which drops the fraction: 36.8 would become 36.
            _mapper[_statusNotificationPacket].AddMap(() => CurrentTemperature,
                                                      i => CurrentTemperature = i,
                                                      () => _statusNotificationPacket.CurrentTemperature,
                                                      i => _statusNotificationPacket.CurrentTemperature = (byte)i);
            
            // Stamped with the autosampler number through its AutoSampler property; no links are
            // registered.
            _asActionNotificationPacket = new AsActionNotificationPacket
                                          {
                                              AutoSampler = autoSamplerNumber
                                          };
            _asActionNotificationPacket.Updated += PacketUpdated;

            // Kept as given rather than created. If one instance is passed to several
            // autosamplers, each subscribes its own handler, so every update is applied to all of
            // them.
            _sequenceStatusNotificationPacket = sequenceStatusNotificationPacket;
            _sequenceStatusNotificationPacket.Updated += PacketUpdated;

            // Sequence progress from the caller's packet fills SequenceRunningStatus and
            // CurrentSequence; CurrentSequence is byte-narrowed on the packet side.
            _mapper[_sequenceStatusNotificationPacket].AddMap(() => SequenceRunningStatus,
                                                              i => SequenceRunningStatus = i,
                                                              () => _sequenceStatusNotificationPacket.RunningStatus,
                                                              i => _sequenceStatusNotificationPacket.RunningStatus = i);

            _mapper[_sequenceStatusNotificationPacket].AddMap(() => CurrentSequence,
                                                              i => CurrentSequence = i,
                                                              () => _sequenceStatusNotificationPacket.CurrentSequence,
                                                              i => _sequenceStatusNotificationPacket.CurrentSequence = (byte)i);

            // Carries all ten volumes at once. Its getters read each field directly and its packet
            // setters are empty, so it only feeds A0 to W3. Because the 1092T packet feeds the
            // same ten properties, whichever of the two raises Updated last decides the values.
            _solventWasteStatusNotificationPacket = new SolventWasteStatusNotificationPacket();

            _solventWasteStatusNotificationPacket.Updated += PacketUpdated;

            _mapper[_solventWasteStatusNotificationPacket].AddMap(() => A0,
                                                                    d => A0 = d,
                                                                    () => _solventWasteStatusNotificationPacket.A0,
                                                                    d => { });

            _mapper[_solventWasteStatusNotificationPacket].AddMap(() => A1,
                                                                    d => A1 = d,
                                                                    () => _solventWasteStatusNotificationPacket.A1,
                                                                    d => { });

            _mapper[_solventWasteStatusNotificationPacket].AddMap(() => A2,
                                                                    d => A2 = d,
                                                                    () => _solventWasteStatusNotificationPacket.A2,
                                                                    d => { });

            _mapper[_solventWasteStatusNotificationPacket].AddMap(() => B0,
                                                                    d => B0 = d,
                                                                    () => _solventWasteStatusNotificationPacket.B0,
                                                                    d => { });

            _mapper[_solventWasteStatusNotificationPacket].AddMap(() => B1,
                                                                    d => B1 = d,
                                                                    () => _solventWasteStatusNotificationPacket.B1,
                                                                    d => { });

            _mapper[_solventWasteStatusNotificationPacket].AddMap(() => B2,
                                                                    d => B2 = d,
                                                                    () => _solventWasteStatusNotificationPacket.B2,
                                                                    d => { });

            _mapper[_solventWasteStatusNotificationPacket].AddMap(() => W0,
                                                                    d => W0 = d,
                                                                    () => _solventWasteStatusNotificationPacket.W0,
                                                                    d => { });

            _mapper[_solventWasteStatusNotificationPacket].AddMap(() => W1,
                                                                    d => W1 = d,
                                                                    () => _solventWasteStatusNotificationPacket.W1,
                                                                    d => { });

            _mapper[_solventWasteStatusNotificationPacket].AddMap(() => W2,
                                                                    d => W2 = d,
                                                                    () => _solventWasteStatusNotificationPacket.W2,
                                                                    d => { });

            _mapper[_solventWasteStatusNotificationPacket].AddMap(() => W3,
                                                                    d => W3 = d,
                                                                    () => _solventWasteStatusNotificationPacket.W3,
                                                                    d => { });

            // No Autosampler number and no links; subscribed and listed in Packets only.
            _getConfigurationInformation = new AsGetConfigurationInformation();

            _getConfigurationInformation.Updated += PacketUpdated;

            // Created after every link is registered, and given this instance, the instrument and
            // a null third argument.
            FlatParams = new FlatParams(this, instrument, null);
        }

        /// <summary>
        /// Reinterprets a packet byte as signed: 251 gives -5 and 127 stays 127. Only the
        /// SamplingDepth link uses it.
        /// </summary>
        private sbyte ToSByte(byte source)
        {
            return (sbyte) source;
        }

        /// <summary>
        /// Reverse of ToSByte: -1 gives 255. The caller casts the int property to sbyte first, so
        /// values outside -128 to 127 lose their high bits before reaching here.
        /// </summary>
        private byte ToByte(sbyte source)
        {
            return (byte) source;
        }

        /// <summary>
        /// Handler for every subscribed packet. It fetches the link group registered under the
        /// sender and runs ToOwner on it, so only the links for that one packet are applied; the
        /// event arguments are ignored.
        /// </summary>
        private void PacketUpdated(object sender, EventArgs e)
        {
            _mapper[sender].ToOwner();
        }

        /// <summary>
        /// Detaches PacketUpdated from the basic setup packet's Updated event, after which updates
        /// of that packet no longer reach the properties through this handler.
        /// </summary>
        public void Dispose()
        {
            _asBasicSetupPacket.Updated -= PacketUpdated;
        }

        /// <summary>
        /// Yields thirteen packet instances in a fixed order, the same instances on every
        /// enumeration. The 1092T packet listed here is the subscribed one, not any of those
        /// TransferMode builds.
        /// </summary>
        public IEnumerable<IPacket> Packets
        {
            get
            {
                yield return _asBasicSetupPacket;

                yield return _solventWaste1092TPacket;

                yield return _solventWaste1092CPacket;

                yield return _asMethodSetup23;

                yield return _asMethodSetup24;

                yield return _asMethodSetup25;

                yield return _asMethodSetup26;

                yield return _sequenceSetupPacket;

                yield return _calibrationPacket;

                yield return _statusNotificationPacket;

                yield return _asActionNotificationPacket;

                yield return _solventWasteStatusNotificationPacket;

                yield return _getConfigurationInformation;
            }
        }

        public FlatParams FlatParams { get; private set; }

        public IEnumerable<IDevicePart> DeviceParts { get; private set; }

        /// <summary>
        /// Reports ready unconditionally; none of the status properties are consulted.
        /// </summary>
        public bool IsReady
        {
            get { return true; }
        }

        /// <summary>
        /// An iterator, so nothing runs when it is called: ToMember runs on the first MoveNext,
        /// just before the basic setup packet is yielded. A caller that stores the result and
        /// enumerates it later gets the property values as they stand at enumeration time.
        /// </summary>
        public IEnumerable<IPacket> TransferConfig()
        {
            _mapper[_asBasicSetupPacket].ToMember();
            yield return _asBasicSetupPacket;
        }

        /// <summary>
        /// Also an iterator. All five ToMember calls run on the first MoveNext, before anything is
        /// yielded, so every method and sequence packet reflects the properties at that moment.
        /// Fifteen packets follow: the four method setup packets, the sequence setup packet, then
        /// one new solvent or waste packet per slot from A0 to W3.
        /// </summary>
        public IEnumerable<IPacket> TransferMode()
        {
            _mapper[_asMethodSetup23].ToMember();
            _mapper[_asMethodSetup24].ToMember();
            _mapper[_asMethodSetup25].ToMember();
            _mapper[_asMethodSetup26].ToMember();
            _mapper[_sequenceSetupPacket].ToMember();

            yield return _asMethodSetup23;
            yield return _asMethodSetup24;
            yield return _asMethodSetup25;
            yield return _asMethodSetup26;
            yield return _sequenceSetupPacket;

            // Each enumeration builds ten new 1092T packets instead of reusing the subscribed
            // instance. Each one carries one slot number with that slot's current volume, none has
            // PacketUpdated attached, and enumerating twice yields two separate sets.
            yield return new AsSolventWastePacketFL1092T
                         {
                             Autosampler = _autoSamplerNumber,
                             SolventWasteNo = SolventWasteNo.A0,
                             SolventWasteVolume = A0
                         };

            yield return new AsSolventWastePacketFL1092T
                         {
                             Autosampler = _autoSamplerNumber,
                             SolventWasteNo = SolventWasteNo.A1,
                             SolventWasteVolume = A1
                         };

            yield return new AsSolventWastePacketFL1092T
                         {
                             Autosampler = _autoSamplerNumber,
                             SolventWasteNo = SolventWasteNo.A2,
                             SolventWasteVolume = A2
                         };

            yield return new AsSolventWastePacketFL1092T
                         {
                             Autosampler = _autoSamplerNumber,
                             SolventWasteNo = SolventWasteNo.B0,
                             SolventWasteVolume = B0
                         };

            yield return new AsSolventWastePacketFL1092T
                         {
                             Autosampler = _autoSamplerNumber,
                             SolventWasteNo = SolventWasteNo.B1,
                             SolventWasteVolume = B1
                         };

            yield return new AsSolventWastePacketFL1092T
                         {
                             Autosampler = _autoSamplerNumber,
                             SolventWasteNo = SolventWasteNo.B2,
                             SolventWasteVolume = B2
                         };

            yield return new AsSolventWastePacketFL1092T
                         {
                             Autosampler = _autoSamplerNumber,
                             SolventWasteNo = SolventWasteNo.W0,
                             SolventWasteVolume = W0
                         };

            yield return new AsSolventWastePacketFL1092T
                         {
                             Autosampler = _autoSamplerNumber,
                             SolventWasteNo = SolventWasteNo.W1,
                             SolventWasteVolume = W1
                         };

            yield return new AsSolventWastePacketFL1092T
                         {
                             Autosampler = _autoSamplerNumber,
                             SolventWasteNo = SolventWasteNo.W2,
                             SolventWasteVolume = W2
                         };

            // Last of the ten; the order is A0 to A2, then B0 to B2, then W0 to W3.
            yield return new AsSolventWastePacketFL1092T
                         {
                             Autosampler = _autoSamplerNumber,
                             SolventWasteNo = SolventWasteNo.W3,
                             SolventWasteVolume = W3
                         };
        }

        /// <summary>
        /// The same for every autosampler; instances are told apart by Number.
        /// </summary>
        public string Id
        {
            get { return "AS"; }
        }

        /// <summary>
        /// Set once in the constructor, one higher than the autosampler enum value.
        /// </summary>
        public int Number { get; private set; }

        /// <summary>
        /// Carried by the basic setup packet unchanged in both directions.
        /// </summary>
        [AssignedParameter]
        public SyringeType SyringeType
        {
            get { return _syringeType; }

            set { SetProperty(ref _syringeType, value); }
        }

        /// <summary>
        /// Signed, and crosses the packet as a single byte through ToByte and ToSByte, so only -128
        /// to 127 survives a round trip.
        /// </summary>
        [AssignedParameter]
        public int SamplingDepth
        {
            get { return _samplingDepth; }

            set { SetProperty(ref _samplingDepth, value); }
        }

        /// <summary>
        /// Sent as a byte, so only 0 to 255 survives a round trip.
        /// </summary>
        [AssignedParameter]
        public int InjectionDepth
        {
            get { return _injectionDepth; }

            set { SetProperty(ref _injectionDepth, value); }
        }

        /// <summary>
        /// Whole units; the packet field holds tenths, so a round trip keeps 12.5 but turns 12.57
        /// into 12.5.
        /// </summary>
        [AssignedParameter]
        public double SolventDepth
        {
            get { return _solventDepth; }

            set { SetProperty(ref _solventDepth, value); }
        }

        /// <summary>
        /// Same tenths scaling and truncation as SolventDepth.
        /// </summary>
        [AssignedParameter]
        public double WasteDepth
        {
            get { return _wasteDepth; }

            set { SetProperty(ref _wasteDepth, value); }
        }

        [AssignedParameter]
        public SolventWasteNo SolventWasteNo
        {
            get { return _solventWasteNo; }

            set { SetProperty(ref _solventWasteNo, value); }
        }

        [AssignedParameter]
        public double SolventWasteVolume
        {
            get { return _solventWasteVolume; }

            set { SetProperty(ref _solventWasteVolume, value); }
        }

        [AssignedParameter]
        public int MethodNumber
        {
            get { return _methodNumber; }

            set { SetProperty(ref _methodNumber, value); }
        }

        /// <summary>
        /// The wash and plunger settings from here through PlungerVolume are carried by method
        /// setup 23, each as one byte.
        /// </summary>
        [AssignedParameter]
        public int SolventAPrewashes
        {
            get { return _solventAPrewashes; }

            set { SetProperty(ref _solventAPrewashes, value); }
        }

        [AssignedParameter]
        public int SolventAPostWashes
        {
            get { return _solventAPostWashes; }

            set { SetProperty(ref _solventAPostWashes, value); }
        }

        [AssignedParameter]
        public int SolventAWashVolume
        {
            get { return _solventAWashVolume; }

            set { SetProperty(ref _solventAWashVolume, value); }
        }

         [AssignedParameter]
        public int SolventBPreWashes
        {
            get { return _solventBPreWashes; }

            set { SetProperty(ref _solventBPreWashes, value); }
        }

         [AssignedParameter]
        public int SolventBPostWashes
        {
            get { return _solventBPostWashes; }

            set { SetProperty(ref _solventBPostWashes, value); }
            
        }

         [AssignedParameter]
        public int SolventBWashVolume
        {
            get { return _solventBWashVolume; }

            set { SetProperty(ref _solventBWashVolume, value); }
        }

         [AssignedParameter]
        public int SampleWashes
        {
            get { return _sampleWashes; }

            set { SetProperty(ref _sampleWashes, value); }
        }

         [AssignedParameter]
        public int SampleWashVolume
        {
            get { return _sampleWashVolume; }

            set { SetProperty(ref _sampleWashVolume, value); }
        }

         [AssignedParameter]
        public int PlungerTimes
        {
            get { return _plungerTimes; }

            set { SetProperty(ref _plungerTimes, value); }
        }

         [AssignedParameter]
        public int PlungerVolume
        {
            get { return _plungerVolume; }

            set { SetProperty(ref _plungerVolume, value); }
        }

         /// <summary>
         /// ViscosityDelayTime, the two dwell times, InjectionMode, the three speeds and the L2 and
         /// L3 volumes are carried by method setup 24.
         /// </summary>
         [AssignedParameter]
        public int ViscosityDelayTime
        {
            get { return _viscosityDelayTime; }

            set { SetProperty(ref _viscosityDelayTime, value); }
        }

         [AssignedParameter]
        public int PreInjectionDwell
        {
            get { return _preInjectionDwell; }

            set { SetProperty(ref _preInjectionDwell, value); }
        }

         [AssignedParameter]
        public int PostInjectionDwell
        {
            get { return _postInjectionDwell; }

            set { SetProperty(ref _postInjectionDwell, value); }
        }

         [AssignedParameter]
        public InjectionMode InjectionMode
        {
            get { return _injectionMode; }

            set { SetProperty(ref _injectionMode, value); }
        }

         [AssignedParameter]
        public Speed AspirationSpeed
        {
            get { return _aspirationSpeed; }

            set { SetProperty(ref _aspirationSpeed, value); }
        }

        [AssignedParameter]
        public Speed InjectionSpeed
        {
            get { return _injectionSpeed; }

            set { SetProperty(ref _injectionSpeed, value); }
        }

         [AssignedParameter]
        public Speed PlungerSpeed
        {
            get { return _plungerSpeed; }

            set { SetProperty(ref _plungerSpeed, value); }
        }

         [AssignedParameter]
        public double L2Volume
        {
            get { return _l2Volume; }

            set { SetProperty(ref _l2Volume, value); }
        }

         [AssignedParameter]
        public double L3Volume
        {
            get { return _l3Volume; }

            set { SetProperty(ref _l3Volume, value); }
        }

         /// <summary>
         /// The four airgap volumes are carried by method setup 25 without conversion.
         /// </summary>
         [AssignedParameter]
        public double AirgapVolume
        {
            get { return _airgapVolume; }

            set { SetProperty(ref _airgapVolume, value); }
        }

         [AssignedParameter]
        public double L1AirgapVolume
        {
            get { return _l1AirgapVolume; }

            set { SetProperty(ref _l1AirgapVolume, value); }
        }

         [AssignedParameter]
        public double L2AirgapVolume
        {
            get { return _l2AirgapVolume; }

            set { SetProperty(ref _l2AirgapVolume, value); }
        }

         [AssignedParameter]
        public double L3AirgapVolume
        {
            get { return _l3AirgapVolume; }

            set { SetProperty(ref _l3AirgapVolume, value); }
        }

         /// <summary>
         /// MixingTime, HeatingTemperature and HeatingTime travel in the method setup 26 packet as
         /// bytes.
         /// </summary>
         [AssignedParameter]
        public int MixingTime
        {
            get { return _mixingTime; }

            set { SetProperty(ref _mixingTime, value); }
        }

         [AssignedParameter]
        public int HeatingTemperature
        {
            get { return _heatingTemperature; }

            set { SetProperty(ref _heatingTemperature, value); }
        }

         [AssignedParameter]
        public int HeatingTime
        {
            get { return _heatingTime; }

            set { SetProperty(ref _heatingTime, value); }
        }

         /// <summary>
         /// The sequence settings from here through SampleVolume travel in the sequence setup
         /// packet, which TransferMode sends after the method packets.
         /// </summary>
         [AssignedParameter]
        public int TotalNumberOfSequence
        {
            get { return _totalNumberOfSequence; }

            set { SetProperty(ref _totalNumberOfSequence, value); }
        }

         [AssignedParameter]
        public int CurrentSequenceNumber
        {
            get { return _currentSequenceNumber; }

            set { SetProperty(ref _currentSequenceNumber, value); }
        }

         [AssignedParameter]
        public int FirstSample
        {
            get { return _firstSample; }

            set { SetProperty(ref _firstSample, value); }
        }

         [AssignedParameter]
        public int LastSample
        {
            get { return _lastSample; }

            set { SetProperty(ref _lastSample, value); }
        }

         [AssignedParameter]
        public int NumberOfSample
        {
            get { return _numberOfSample; }

            set { SetProperty(ref _numberOfSample, value); }
        }

         [AssignedParameter]
        public double SampleVolume
        {
            get { return _sampleVolume; }

            set { SetProperty(ref _sampleVolume, value); }
        }

        /// <summary>
        /// RunningStatus, both alarm statuses, the sample counters and CurrentTemperature are
        /// filled from the status notification packet whenever it raises Updated; no transfer
        /// method in this class sends them.
        /// </summary>
        [MeasuredParameter]
        public AsRunningStatus RunningStatus
        {
            get { return _runningStatus; }

            set { SetProperty(ref _runningStatus, value); }
        }

        [MeasuredParameter]
        public AsAlarmStatus AlarmStatus
        {
            get { return _alarmStatus; }

            set { SetProperty(ref _alarmStatus, value); }
        }

        [MeasuredParameter]
        public AsAlarmStatus150 AlarmStatus150
        {
            get { return _alarmStatus150; }

            set { SetProperty(ref _alarmStatus150, value); }
        }

        /// <summary>
        /// A double here, while the link narrows it to byte toward the packet; incoming readings
        /// keep whatever value the packet field holds.
        /// </summary>
        [MeasuredParameter]
        public double CurrentTemperature
        {
            get { return _currentTemperature; }

            set { SetProperty(ref _currentTemperature, value); }
        }

        [MeasuredParameter]
        public int CurrentSampleNo
        {
            get { return _currentSampleNo; }

            set { SetProperty(ref _currentSampleNo, value); }
        }

        [MeasuredParameter]
        public int FinishSampleTimes
        {
            get { return _finishSampleTimes; }

            set { SetProperty(ref _finishSampleTimes, value); }
        }

        [MeasuredParameter]
        public int ResidueSampleTimes
        {
            get { return _residueSampleTimes; }

            set { SetProperty(ref _residueSampleTimes, value); }
        }

        /// <summary>
        /// Filled, together with CurrentSequence, from the sequence status packet supplied to the
        /// constructor.
        /// </summary>
        [MeasuredParameter]
        public SequenceRunningStatus SequenceRunningStatus
        {
            get { return _sequenceRunningStatus; }

            set { SetProperty(ref _sequenceRunningStatus, value); }
        }

        [MeasuredParameter]
        public int CurrentSequence
        {
            get { return _currentSequence; }

            set { SetProperty(ref _currentSequence, value); }
        }

        [MeasuredParameter]
        public int TotalSequenceNumber
        {
            get { return _totalSequenceNumber; }

            set { SetProperty(ref _totalSequenceNumber, value); }
        }

        [MeasuredParameter]
        public int PrioritySequence
        {
            get { return _prioritySequence; }

            set { SetProperty(ref _prioritySequence, value); }
        }


        /// <summary>
        /// A0 to W3 have two writers, the 1092T link for the matching slot and the solvent waste
        /// status link that sets all ten. TransferMode reads them to build its outgoing packets.
        /// </summary>
        public double A0
        {
            get { return _a0; }

            set { SetProperty(ref _a0, value); }
        }

        public double A1
        {
            get { return _a1; }

            set { SetProperty(ref _a1, value); }
        }

        public double A2
        {
            get { return _a2; }

            set { SetProperty(ref _a2, value); }
        }

        public double B0
        {
            get { return _b0; }

            set { SetProperty(ref _b0, value); }
        }

        public double B1
        {
            get { return _b1; }

            set { SetProperty(ref _b1, value); }
        }

        public double B2
        {
            get { return _b2; }

            set { SetProperty(ref _b2, value); }
        }

        public double W0
        {
            get { return _w0; }

            set { SetProperty(ref _w0, value); }
        }

        public double W1
        {
            get { return _w1; }

            set { SetProperty(ref _w1, value); }
        }

        public double W2
        {
            get { return _w2; }

            set { SetProperty(ref _w2, value); }
        }

        /// <summary>
        /// The last slot; TransferMode sends it in the tenth and final fresh packet.
        /// </summary>
        public double W3
        {
            get { return _w3; }

            set { SetProperty(ref _w3, value); }
        }

#region SyringeType

        /// <summary>
        /// The <see cref="SyringeType" /> property's name.
        /// </summary>
        public const string SyringeTypePropertyName = "SyringeType";

        /// <summary>
        /// The backing fields below are written only through SetProperty in their matching setters.
        /// </summary>
        private SyringeType _syringeType = default(SyringeType);

        #endregion

#region SamplingDepth

        /// <summary>
        /// The <see cref="SamplingDepth" /> property's name.
        /// </summary>
        public const string SamplingDepthPropertyName = "SamplingDepth";

        /// <summary>
        /// Holds the signed depth; the packet side is an unsigned byte reached through ToByte and
        /// ToSByte.
        /// </summary>
        private int _samplingDepth = default(int);

        #endregion

#region InjectionDepth

        /// <summary>
        /// The <see cref="InjectionDepth" /> property's name.
        /// </summary>
        public const string InjectionDepthPropertyName = "InjectionDepth";

        private int _injectionDepth = default(int);

        #endregion

#region SolventDepth

        /// <summary>
        /// The <see cref="SolventDepth" /> property's name.
        /// </summary>
        public const string SolventDepthPropertyName = "SolventDepth";

        /// <summary>
        /// Whole units; the packet field holds ten times this value, truncated.
        /// </summary>
        private double _solventDepth = default(double);

        #endregion

#region WasteDepth

        /// <summary>
        /// The <see cref="WasteDepth" /> property's name.
        /// </summary>
        public const string WasteDepthPropertyName = "WasteDepth";

        private double _wasteDepth = default(double);

        #endregion

#region SolventWasteNo

        /// <summary>
        /// The <see cref="SolventWasteNo" /> property's name.
        /// </summary>
        public const string SolventWasteNoPropertyName = "SolventWasteNo";

        private SolventWasteNo _solventWasteNo = default(SolventWasteNo);

        #endregion

#region SolventWasteVolume

        /// <summary>
        /// The <see cref="SolventWasteVolume" /> property's name.
        /// </summary>
        public const string SolventWasteVolumePropertyName = "SolventWasteVolume";

        private double _solventWasteVolume = default(double);

        #endregion

#region MethodNumber

        /// <summary>
        /// The <see cref="MethodNumber" /> property's name.
        /// </summary>
        public const string MethodNumberPropertyName = "MethodNumber";

        private int _methodNumber = default(int);

        #endregion

#region SolventAPrewashes

        /// <summary>
        /// The <see cref="SolventAPrewashes" /> property's name.
        /// </summary>
        public const string SolventAPrewashesPropertyName = "SolventAPrewashes";

        private int _solventAPrewashes = default(int);

        #endregion

#region SolventAPostWashes

        /// <summary>
        /// The <see cref="SolventAPostWashes" /> property's name.
        /// </summary>
        public const string SolventAPostWashesPropertyName = "SolventAPostWashes";

        private int _solventAPostWashes = default(int);

        #endregion

#region SolventAWashVolume

        /// <summary>
        /// The <see cref="SolventAWashVolume" /> property's name.
        /// </summary>
        public const string SolventAWashVolumePropertyName = "SolventAWashVolume";

        private int _solventAWashVolume = default(int);

        #endregion

#region SolventBPreWashes

        /// <summary>
        /// The <see cref="SolventBPreWashes" /> property's name.
        /// </summary>
        public const string SolventBPreWashesPropertyName = "SolventBPreWashes";

        private int _solventBPreWashes = default(int);

        #endregion

#region SolventBPostWashes

        /// <summary>
        /// The <see cref="SolventBPostWashes" /> property's name.
        /// </summary>
        public const string SolventBPostWashesPropertyName = "SolventBPostWashes";

        private int _solventBPostWashes = default(int);

        #endregion

#region SolventBWashVolume

        /// <summary>
        /// The <see cref="SolventBWashVolume" /> property's name.
        /// </summary>
        public const string SolventBWashVolumePropertyName = "SolventBWashVolume";

        private int _solventBWashVolume = default(int);

        #endregion

#region SampleWashes

        /// <summary>
        /// The <see cref="SampleWashes" /> property's name.
        /// </summary>
        public const string SampleWashesPropertyName = "SampleWashes";

        private int _sampleWashes = default(int);

        #endregion

#region SampleWashVolume

        /// <summary>
        /// The <see cref="SampleWashVolume" /> property's name.
        /// </summary>
        public const string SampleWashVolumePropertyName = "SampleWashVolume";

        private int _sampleWashVolume = default(int);

        #endregion

#region PlungerTimes

        /// <summary>
        /// The <see cref="PlungerTimes" /> property's name.
        /// </summary>
        public const string PlungerTimesPropertyName = "PlungerTimes";

        private int _plungerTimes = default(int);

        #endregion

#region PlungerVolume

        /// <summary>
        /// The <see cref="PlungerVolume" /> property's name.
        /// </summary>
        public const string PlungerVolumePropertyName = "PlungerVolume";

        private int _plungerVolume = default(int);

        #endregion

#region ViscosityDelayTime

        /// <summary>
        /// The <see cref="ViscosityDelayTime" /> property's name.
        /// </summary>
        public const string ViscosityDelayTimePropertyName = "ViscosityDelayTime";

        private int _viscosityDelayTime = default(int);

        #endregion

#region PreInjectionDwell

        /// <summary>
        /// The <see cref="PreInjectionDwell" /> property's name.
        /// </summary>
        public const string PreInjectionDwellPropertyName = "PreInjectionDwell";

        private int _preInjectionDwell = default(int);

        #endregion

#region PostInjectionDwell

        /// <summary>
        /// The <see cref="PostInjectionDwell" /> property's name.
        /// </summary>
        public const string PostInjectionDwellPropertyName = "PostInjectionDwell";

        private int _postInjectionDwell = default(int);

        #endregion

#region InjectionMode

        /// <summary>
        /// The <see cref="InjectionMode" /> property's name.
        /// </summary>
        public const string InjectionModePropertyName = "InjectionMode";

        private InjectionMode _injectionMode = default(InjectionMode);

        #endregion

#region AspirationSpeed

        /// <summary>
        /// The <see cref="AspirationSpeed" /> property's name.
        /// </summary>
        public const string AspirationSpeedPropertyName = "AspirationSpeed";

        private Speed _aspirationSpeed = default(Speed);

        #endregion

#region InjectionSpeed

        /// <summary>
        /// The <see cref="InjectionSpeed" /> property's name.
        /// </summary>
        public const string InjectionSpeedPropertyName = "InjectionSpeed";

        private Speed _injectionSpeed = default(Speed);

        #endregion

#region PlungerSpeed

        /// <summary>
        /// The <see cref="PlungerSpeed" /> property's name.
        /// </summary>
        public const string PlungerSpeedPropertyName = "PlungerSpeed";

        private Speed _plungerSpeed = default(Speed);

        #endregion

#region L2Volume

        /// <summary>
        /// The <see cref="L2Volume" /> property's name.
        /// </summary>
        public const string L2VolumePropertyName = "L2Volume";

        private double _l2Volume = default(double);

        #endregion

#region L3Volume

        /// <summary>
        /// The <see cref="L3Volume" /> property's name.
        /// </summary>
        public const string L3VolumePropertyName = "L3Volume";

        private double _l3Volume = default(double);

        #endregion

#region AirgapVolume

        /// <summary>
        /// The <see cref="AirgapVolume" /> property's name.
        /// </summary>
        public const string AirgapVolumePropertyName = "AirgapVolume";

        private double _airgapVolume = default(double);

        #endregion

#region L1AirgapVolume

        /// <summary>
        /// The <see cref="L1AirgapVolume" /> property's name.
        /// </summary>
        public const string L1AirgapVolumePropertyName = "L1AirgapVolume";

        private double _l1AirgapVolume = default(double);

        #endregion

#region L2AirgapVolume

        /// <summary>
        /// The <see cref="L2AirgapVolume" /> property's name.
        /// </summary>
        public const string L2AirgapVolumePropertyName = "L2AirgapVolume";

        private double _l2AirgapVolume = default(double);

        #endregion

#region L3AirgapVolume

        /// <summary>
        /// The <see cref="L3AirgapVolume" /> property's name.
        /// </summary>
        public const string L3AirgapVolumePropertyName = "L3AirgapVolume";

        private double _l3AirgapVolume = default(double);

        #endregion

#region MixingTime

        /// <summary>
        /// The <see cref="MixingTime" /> property's name.
        /// </summary>
        public const string MixingTimePropertyName = "MixingTime";

        private int _mixingTime = default(int);

        #endregion

#region HeatingTemperature

        /// <summary>
        /// The <see cref="HeatingTemperature" /> property's name.
        /// </summary>
        public const string HeatingTemperaturePropertyName = "HeatingTemperature";

        private int _heatingTemperature = default(int);

        #endregion

#region HeatingTime

        /// <summary>
        /// The <see cref="HeatingTime" /> property's name.
        /// </summary>
        public const string HeatingTimePropertyName = "HeatingTime";

        private int _heatingTime = default(int);

        #endregion

#region TotalNumberOfSequence

        /// <summary>
        /// The <see cref="TotalNumberOfSequence" /> property's name.
        /// </summary>
        public const string TotalNumberOfSequencePropertyName = "TotalNumberOfSequence";

        private int _totalNumberOfSequence = default(int);

        #endregion

#region CurrentSequenceNumber

        /// <summary>
        /// The <see cref="CurrentSequenceNumber" /> property's name.
        /// </summary>
        public const string CurrentSequenceNumberPropertyName = "CurrentSequenceNumber";

        private int _currentSequenceNumber = default(int);

        #endregion

#region FirstSample

        /// <summary>
        /// The <see cref="FirstSample" /> property's name.
        /// </summary>
        public const string FirstSamplePropertyName = "FirstSample";

        private int _firstSample = default(int);

        #endregion

#region LastSample

        /// <summary>
        /// The <see cref="LastSample" /> property's name.
        /// </summary>
        public const string LastSamplePropertyName = "LastSample";

        private int _lastSample = default(int);

        #endregion

#region NumberOfSample

        /// <summary>
        /// The <see cref="NumberOfSample" /> property's name.
        /// </summary>
        public const string NumberOfSamplePropertyName = "NumberOfSample";

        private int _numberOfSample = default(int);

        #endregion

#region SampleVolume

        /// <summary>
        /// The <see cref="SampleVolume" /> property's name.
        /// </summary>
        public const string SampleVolumePropertyName = "SampleVolume";

        private double _sampleVolume = default(double);

        #endregion

#region RunningStatus

        /// <summary>
        /// The <see cref="RunningStatus" /> property's name.
        /// </summary>
        public const string RunningStatusPropertyName = "RunningStatus";

        private AsRunningStatus _runningStatus = default(AsRunningStatus);

        #endregion

#region AlarmStatus

        /// <summary>
        /// The <see cref="AlarmStatus" /> property's name.
        /// </summary>
        public const string AlarmStatusPropertyName = "AlarmStatus";

        private AsAlarmStatus _alarmStatus = default(AsAlarmStatus);

        #endregion

#region AlarmStatus150

        /// <summary>
        /// The <see cref="AlarmStatus150" /> property's name.
        /// </summary>
        public const string AlarmStatus150PropertyName = "AlarmStatus150";

        private AsAlarmStatus150 _alarmStatus150 = default(AsAlarmStatus150);

        #endregion

#region CurrentTemperature

        /// <summary>
        /// The <see cref="CurrentTemperature" /> property's name.
        /// </summary>
        public const string CurrentTemperaturePropertyName = "CurrentTemperature";

        /// <summary>
        /// Cast to byte only when written toward the packet.
        /// </summary>
        private double _currentTemperature = default(double);

        #endregion

#region CurrentSampleNo

        /// <summary>
        /// The <see cref="CurrentSampleNo" /> property's name.
        /// </summary>
        public const string CurrentSampleNoPropertyName = "CurrentSampleNo";

        private int _currentSampleNo = default(int);

        #endregion

#region FinishSampleTimes

        /// <summary>
        /// The <see cref="FinishSampleTimes" /> property's name.
        /// </summary>
        public const string FinishSampleTimesPropertyName = "FinishSampleTimes";

        private int _finishSampleTimes = default(int);

        #endregion

#region ResidueSampleTimes

        /// <summary>
        /// The <see cref="ResidueSampleTimes" /> property's name.
        /// </summary>
        public const string ResidueSampleTimesPropertyName = "ResidueSampleTimes";

        private int _residueSampleTimes = default(int);

        #endregion

#region SequenceRunningStatus

        /// <summary>
        /// The <see cref="SequenceRunningStatus" /> property's name.
        /// </summary>
        public const string SequenceRunningStatusPropertyName = "SequenceRunningStatus";

        private SequenceRunningStatus _sequenceRunningStatus = default(SequenceRunningStatus);

        #endregion

#region CurrentSequence

        /// <summary>
        /// The <see cref="CurrentSequence" /> property's name.
        /// </summary>
        public const string CurrentSequencePropertyName = "CurrentSequence";

        private int _currentSequence = default(int);

        #endregion

#region TotalSequenceNumber

        /// <summary>
        /// The <see cref="TotalSequenceNumber" /> property's name.
        /// </summary>
        public const string TotalSequenceNumberPropertyName = "TotalSequenceNumber";

        private int _totalSequenceNumber = default(int);

        #endregion

#region PrioritySequence

        /// <summary>
        /// The <see cref="PrioritySequence" /> property's name.
        /// </summary>
        public const string PrioritySequencePropertyName = "PrioritySequence";

        private int _prioritySequence = default(int);

        #endregion

#region A0

        /// <summary>
        /// The <see cref="A0" /> property's name.
        /// </summary>
        public const string A0PropertyName = "A0";

        /// <summary>
        /// Zero until an update or another caller sets it; TransferMode sends whatever value is
        /// here, zero included.
        /// </summary>
        private double _a0;

        #endregion

#region A1

        /// <summary>
        /// The <see cref="A1" /> property's name.
        /// </summary>
        public const string A1PropertyName = "A1";

        private double _a1;

        #endregion

#region A2

        /// <summary>
        /// The <see cref="A2" /> property's name.
        /// </summary>
        public const string A2PropertyName = "A2";

        private double _a2;

        #endregion

#region B0

        /// <summary>
        /// The <see cref="B0" /> property's name.
        /// </summary>
        public const string B0PropertyName = "B0";

        private double _b0;

        #endregion
        
#region B1

        /// <summary>
        /// The <see cref="B1" /> property's name.
        /// </summary>
        public const string B1PropertyName = "B1";

        private double _b1;

        #endregion
        
#region B2

        /// <summary>
        /// The <see cref="B2" /> property's name.
        /// </summary>
        public const string B2PropertyName = "B2";

        private double _b2;

        #endregion
        
#region W0

        /// <summary>
        /// The <see cref="W0" /> property's name.
        /// </summary>
        public const string W0PropertyName = "W0";

        private double _w0;

        #endregion

#region W1

        /// <summary>
        /// The <see cref="W1" /> property's name.
        /// </summary>
        public const string W1PropertyName = "W1";

        private double _w1;

        #endregion

#region W2

        /// <summary>
        /// The <see cref="W2" /> property's name.
        /// </summary>
        public const string W2PropertyName = "W2";

        private double _w2;

        #endregion
        
#region W3

        /// <summary>
        /// The <see cref="W3" /> property's name.
        /// </summary>
        public const string W3PropertyName = "W3";

        private double _w3;

        #endregion
    }
}
