namespace Welnovel.Panel.PM2
{
    using System;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    /// <summary>
    /// Method of the stream valve block on one periphery channel: the active stream valve and its
    /// time, the sampling valve settings and a four-step switching program for each of the four
    /// switching taps. Id and field layout are this project's own (the first commit gives neither);
    /// the PM2 device stand-in uses the same.
    /// </summary>
    public class StreamTapsMethodPacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
    {
        /// <summary>
        /// Тип крана (аналог - цифровой).
        /// </summary>
        public enum TapType
        {
            Analog = 0,
            Digital = 1,
        }

        /// <summary>
        /// Позиция манипулятора (Вход, Проба, Сброс, АЦП-стоп).
        /// </summary>
        public enum TapPosition
        {
            Input = 0,
            Sample = 1,
            Reset = 2,
            AdcStop = 3,
        }

        /// <summary>
        /// Settings of one switching tap.
        /// </summary>
        public class Tap
        {
            public Tap()
            {
                SwitchingTime = new double[4];
            }

            public double[] SwitchingTime { get; set; }
            public double WaitingTime { get; set; }
            public TapType TapType { get; set; }
            public TapPosition TapPosition { get; set; }
            public byte Valve1Number { get; set; }
            public byte Valve2Number { get; set; }
            public bool Prelaunch { get; set; }
        }

        private const byte ID = 0x89;

        private static readonly byte ThisMaxLength = new Lazy<byte>(() => new StreamTapsMethodPacket().Length()).Value;

        private readonly Tap[] _taps = { new Tap(), new Tap(), new Tap(), new Tap() };
        private byte _channel;
        private int _valveNumber;
        private double _valveTime;
        private double _delayTime;
        private double _analysisTime;
        private int _injectionsCount;

        public virtual void Serialize(Wrapper wrapper)
        {
            SerializeCommon(wrapper);
            foreach (Tap tap in Taps)
                SerializeSwitchingTime(wrapper, tap);
            if (wrapper is ReaderWrapper)
                PacketHelper.RaiseUpdated(Updated, this);
        }

        protected void SerializeCommon(Wrapper wrapper)
        {
            wrapper.AsByte(() => Channel, b => Channel = b);
            wrapper.AsByte(() => ValveNumber, b => ValveNumber = b);
            // Times are minutes, sent in hundredths.
            wrapper.AsUInt16(() => ValveTime * 100, d => ValveTime = d / 100);
            wrapper.AsUInt16(() => DelayTime * 100, d => DelayTime = d / 100);
            wrapper.AsUInt16(() => AnalysisTime * 100, d => AnalysisTime = d / 100);
            wrapper.AsUInt16(() => InjectionsCount, d => InjectionsCount = d);
        }

        protected static void SerializeSwitchingTime(Wrapper wrapper, Tap tap)
        {
            for (int i = 0; i < 4; i++)
            {
                int step = i;
                wrapper.AsUInt16(() => tap.SwitchingTime[step] * 100, d => tap.SwitchingTime[step] = d / 100);
            }
        }

        public Tap[] Taps { get { return _taps; } }
        public byte Channel { get { return _channel; } set { SetProperty(ref _channel, value); } }
        public int ValveNumber { get { return _valveNumber; } set { SetProperty(ref _valveNumber, value); } }
        public double ValveTime { get { return _valveTime; } set { SetProperty(ref _valveTime, value); } }
        public double DelayTime { get { return _delayTime; } set { SetProperty(ref _delayTime, value); } }
        public double AnalysisTime { get { return _analysisTime; } set { SetProperty(ref _analysisTime, value); } }
        public int InjectionsCount { get { return _injectionsCount; } set { SetProperty(ref _injectionsCount, value); } }

        public virtual byte Id { get { return ID; } }

        public virtual byte MaxLength { get { return ThisMaxLength; } }

        public event EventHandler Updated;

        protected void RaiseUpdated()
        {
            PacketHelper.RaiseUpdated(Updated, this);
        }
    }

    /// <summary>
    /// The transmitter's (K7000) form of the method: each switching tap also carries its type,
    /// manipulator position, valve numbers, waiting time and prelaunch flag. Own id, so the
    /// serializer tells the two forms apart.
    /// </summary>
    public class StreamTapsMethodPacketEx : StreamTapsMethodPacket
    {
        private static readonly byte ThisMaxLength = new Lazy<byte>(() => new StreamTapsMethodPacketEx().Length()).Value;

        public override byte Id { get { return 0x8A; } }

        public override byte MaxLength { get { return ThisMaxLength; } }

        public override void Serialize(Wrapper wrapper)
        {
            SerializeCommon(wrapper);
            foreach (Tap tap in Taps)
            {
                Tap t = tap;
                SerializeSwitchingTime(wrapper, t);
                wrapper.AsUInt16(() => t.WaitingTime, d => t.WaitingTime = d);
                wrapper.AsByte(() => (byte)t.TapType, b => t.TapType = (TapType)b);
                wrapper.AsByte(() => (byte)t.TapPosition, b => t.TapPosition = (TapPosition)b);
                wrapper.AsByte(() => t.Valve1Number, b => t.Valve1Number = b);
                wrapper.AsByte(() => t.Valve2Number, b => t.Valve2Number = b);
                wrapper.AsByte(() => t.Prelaunch, b => t.Prelaunch = b);
            }
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }
    }
}
