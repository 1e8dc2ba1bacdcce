/*
 * Models one start channel, numbered from 1, whose analysis time, after-blowing time, stage and
 * sequence flag are mapped onto supplied method, state and after-blowing packets. These packets
 * hold separate fields for channels 1 and 2. Only channels 1 and 2 attach handlers and maps, and
 * only channel 1 maps the after-blowing time. Filter hides the same parameters from FlatParams.
 * State updates pass through GetStage and GetStageTime, which rewrite the reported stage and stage
 * time using the local IsInAnalysis flag and its stopwatch. TransferMode writes method and
 * after-blowing values into their packets but returns no packets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Primitives;
using INamedDevice = Welnovel.Panel.Common.ParamsModelPresenter.INamedDevice<byte>;
using IDevice = Welnovel.Panel.Common.ParamsModelPresenter.IDevice<byte>;
using IPacket = Welnovel.Panel.Common.ParamsModelPresenter.IPacket<byte>;
using IModeDevice = Welnovel.Panel.Common.ParamsModelPresenter.IModeDevice<byte>;

namespace Welnovel.Panel.PM2.Model
{
    internal class StartChannel : NotifyPropertyChanged, INamedDevice, IModeDevice
    {
        private readonly MethodPacket _methodPacket;
        private readonly StatePacket _statePacket;
        private readonly AfterBlowingPacket _afterBlowingPacket;
        private readonly Stopwatch _stopWatch;
        private const string Id = "H";
        private double _analysisTime;
        private double _afterBlowingTime;
        private double _stageTime;
        private InstrumentStage _stage;
        private readonly PropertyMapper _mapper = new PropertyMapper();
        private bool _isInAnalysis;
        private bool _isSequenceStarted;
        /// <summary>
        /// Used both as the notification name in AfterBlowingTime and by Filter against
        /// PropertyInfo.Name, so it must equal the property's real name.
        /// </summary>
        public string AfterBlowingTimePropertyName = "AfterBlowingTime";

        public StartChannel(int number, IInstrument instrument, MethodPacket methodPacket, StatePacket statePacket, AfterBlowingPacket afterBlowingPacket)
        {
            _stopWatch = new Stopwatch();
            _methodPacket = methodPacket;
            _statePacket = statePacket;
            _afterBlowingPacket = afterBlowingPacket;
            Number = number;
            // FlatParams is built before the early return, so channels above 2 still get one, but
            // Filter rejects every property for them.
            FlatParams = new FlatParams<byte>(this, instrument, Filter);
            // Channels above 2 get no handlers and no maps, so packet updates never reach them.
            if (number > 2)
                return;

            _methodPacket.Updated += PacketUpdated;
            _mapper[_methodPacket].AddMap(
                d => AnalysisTime = d,
                () => AnalysisTime,
                MethodAnlTimeSetter,
                MethodAnlTimeGetter);
            _statePacket.Updated += PacketUpdated;
            _afterBlowingPacket.Updated += PacketUpdated;
            _mapper[_statePacket].AddMap(
                d => Stage = GetStage(d),
                () => Stage,
                d => _statePacket.Stage = d,
                () => _statePacket.Stage);
            _mapper[_statePacket].AddMap(
                d => StageTime = GetStageTime(d),
                () => StageTime,
                d => _statePacket.StageTime = d,
                () => _statePacket.StageTime);
            // The packet-side setter does nothing, so this flag only flows from packet to
            // property. Channel 1 reads IsSequenceStarted1 and channel 2 reads IsSequenceStarted2.
            _mapper[_statePacket].AddMap(
                d => IsSequenceStarted = d,
                () => IsSequenceStarted,
                b => { },
                () => number == 1
                    ? _statePacket.IsSequenceStarted1
                    : _statePacket.IsSequenceStarted2);
            // Only channel 1 maps the after-blowing time; Filter likewise hides AfterBlowingTime
            // for channel 2.
            if (number != 1)
                return;
            _mapper[_afterBlowingPacket].AddMap(
                d => AfterBlowingTime = d,
                () => AfterBlowingTime,
                d => _afterBlowingPacket.BlowingTime = d,
                () => _afterBlowingPacket.BlowingTime);
        }

        private bool Filter(PropertyInfo info)
        {
            if (Number > 2)
                return false;
            if (Number > 1 && info.Name == AfterBlowingTimePropertyName)
                return false;
            return true;
        }

        /// <summary>
        /// Any number other than 1 reads the channel 2 field; in practice only 1 and 2 reach here,
        /// because higher numbers register no map.
        /// </summary>
        private double MethodAnlTimeGetter()
        {
            return Number == 1
                       ? _methodPacket.Channel1AnalysisTime
                       : _methodPacket.Channel2AnalysisTime;
        }

        private void MethodAnlTimeSetter(double val)
        {
            if (Number == 1)
                _methodPacket.Channel1AnalysisTime = val;
            else
                _methodPacket.Channel2AnalysisTime = val;
        }

        private void PacketUpdated(object sender, EventArgs e)
        {
            _mapper[sender].ToOwner();
        }

        public IEnumerable<IPacket> Packets
        {
            get { return null; }
        }

        public FlatParams<byte> FlatParams { get; private set; }

        string INamedDevice.Id
        {
            get { return Id; }
        }

        [MeasuredParameter]
        public int Number { get; private set; }

        /// <summary>
        /// Detaches from all three packets for every number, including channels that never
        /// attached.
        /// </summary>
        public void Dispose()
        {
            _methodPacket.Updated -= PacketUpdated;
            _afterBlowingPacket.Updated -= PacketUpdated;
            _statePacket.Updated -= PacketUpdated;
        }

        public IEnumerable<IPacket> TransferMode()
        {
            // Values are pushed into the method and after-blowing packets, but an empty array is
            // returned, so this device hands back no packets itself.
            _mapper[_methodPacket].ToMember();
            _mapper[_afterBlowingPacket].ToMember();
            return new IPacket[] {};
        }

        [AssignedParameter]
        public double AnalysisTime
        {
            get { return _analysisTime; }
            set { SetProperty(ref _analysisTime, value); }
        }

        [AssignedParameter]
        public double AfterBlowingTime
        {
            get { return _afterBlowingTime; }
            set { SetProperty(ref _afterBlowingTime, value, AfterBlowingTimePropertyName); }
        }

        [MeasuredParameter(Alias = "CST")]
        public double StageTime
        {
            get { return _stageTime; }
            set { SetProperty(ref _stageTime, value); }
        }

        [MeasuredParameter]
        public InstrumentStage Stage
        {
            get { return _stage; }
            set { SetProperty(ref _stage, value); }
        }

        [MeasuredParameter]
        public bool IsInAnalysis
        {
            get { return _isInAnalysis; }
            set
            {
                // True restarts timing from zero even if the channel was already in analysis, and
                // false stops and clears the stopwatch. This runs before SetProperty whether or
                // not the value changes.
                if (value)
                    _stopWatch.Restart();
                else
                    _stopWatch.Reset();

                SetProperty(ref _isInAnalysis, value);
            }
        }

        [MeasuredParameter]
        public bool IsSequenceStarted
        {
            get { return _isSequenceStarted; }
            set { SetProperty(ref _isSequenceStarted, value); }
        }

        private InstrumentStage GetStage(InstrumentStage stage)
        {
            // Fault always passes through. For example, on channel 2, not in analysis, a packet
            // stage of Analysis becomes Regeneration2, while channel 1 in the same case keeps
            // Analysis. While in analysis, any stage except CoolingOvenAndDetectors is reported as
            // Analysis.
            if (stage == InstrumentStage.Fault)
                return stage;
            var channel = Number;
            if (IsSequenceStarted && !IsInAnalysis && channel == 2)
                return InstrumentStage.Regeneration2;
            if (IsInAnalysis)
                return stage == InstrumentStage.CoolingOvenAndDetectors
                           ? InstrumentStage.CoolingOvenAndDetectors
                           : InstrumentStage.Analysis;
            else
                if (stage == InstrumentStage.Analysis && channel == 2)
                    return InstrumentStage.Regeneration2;
            return stage;
        }

        private double GetStageTime(double time)
        {
            // While in analysis, the packet's time is ignored and the local stopwatch time is
            // reported instead.
            return IsInAnalysis
                       ? AnalysisRunningTime
                       : time;
        }

        public double AnalysisRunningTime
        {
            // Given in minutes; for example, 90 seconds elapsed gives 1.5, and the value is zero
            // after a reset.
            get { return _stopWatch.Elapsed.TotalMinutes; }
        }
    }
}
