namespace Welnovel.Panel.PM2
{
    using System;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    /// <summary>
    /// Method of the taps block on one periphery channel: heater set points, the prelaunch flags and
    /// a four-step program for each of the three switching taps, then the sampling settings.
    /// Id and field layout are this project's own (the first commit gives neither); the PM2
    /// device stand-in uses the same.
    /// </summary>
    public class TapsPacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
    {
        private const byte Id = 0x87;

        private static readonly byte MaxLength = new Lazy<byte>(() => new TapsPacket().Length()).Value;

        private byte _channel;
        private double _samplingValveTemperature;
        private double _switchingValveTemperature;
        private double _methanizerTemperature;
        private TapsPrelaunch _tapsPrelaunch;
        private readonly double[][] _tapsPrograms = { new double[4], new double[4], new double[4] };
        private ushort _injectionsCount;
        private double _samplingTime;
        private double _analysisTime;

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Channel, b => Channel = b);
            // Temperatures travel as tenths, as in the other PM2 packets.
            wrapper.AsUInt16(() => SamplingValveTemperature * 10, d => SamplingValveTemperature = d / 10);
            wrapper.AsUInt16(() => SwitchingValveTemperature * 10, d => SwitchingValveTemperature = d / 10);
            wrapper.AsUInt16(() => MethanizerTemperature * 10, d => MethanizerTemperature = d / 10);
            wrapper.AsByte(() => (byte)TapsPrelaunch, b => TapsPrelaunch = (TapsPrelaunch)b);
            foreach (double[] program in _tapsPrograms)
            {
                for (int i = 0; i < 4; i++)
                {
                    int step = i;
                    // Program times are minutes, sent in hundredths.
                    wrapper.AsUInt16(() => program[step] * 100, d => program[step] = d / 100);
                }
            }
            wrapper.AsUInt16(() => InjectionsCount, d => InjectionsCount = d);
            wrapper.AsUInt16(() => SamplingTime * 10, d => SamplingTime = d / 10);
            wrapper.AsUInt16(() => AnalysisTime * 100, d => AnalysisTime = d / 100);
            if (wrapper is ReaderWrapper)
                PacketHelper.RaiseUpdated(Updated, this);
        }

        public byte Channel { get { return _channel; } set { SetProperty(ref _channel, value); } }
        public double SamplingValveTemperature { get { return _samplingValveTemperature; } set { SetProperty(ref _samplingValveTemperature, value); } }
        public double SwitchingValveTemperature { get { return _switchingValveTemperature; } set { SetProperty(ref _switchingValveTemperature, value); } }
        public double MethanizerTemperature { get { return _methanizerTemperature; } set { SetProperty(ref _methanizerTemperature, value); } }
        public TapsPrelaunch TapsPrelaunch { get { return _tapsPrelaunch; } set { SetProperty(ref _tapsPrelaunch, value); } }

        /// <summary>
        /// One program of four steps per switching tap; a tap's slot is its Number - 1.
        /// </summary>
        public double[][] TapsPrograms { get { return _tapsPrograms; } }

        public ushort InjectionsCount { get { return _injectionsCount; } set { SetProperty(ref _injectionsCount, value); } }
        public double SamplingTime { get { return _samplingTime; } set { SetProperty(ref _samplingTime, value); } }
        public double AnalysisTime { get { return _analysisTime; } set { SetProperty(ref _analysisTime, value); } }

        byte IPacket<byte>.Id { get { return Id; } }

        byte IPacket<byte>.MaxLength { get { return MaxLength; } }

        public event EventHandler Updated;
    }
}
