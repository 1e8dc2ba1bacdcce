/*
 * Represents one numbered switching tap and keeps its state in step with three shared packets
 * through a PropertyMapper. Measured temperature comes from the taps state packet, the prelaunch
 * flag and a four-step program come from the taps packet, and a start value comes from the
 * configuration packet at the given channel. Packet Updated events, plus the configuration
 * packet's StartChannelUpdated event, copy packet values into the properties; TransferMode,
 * TransferConfig and any change of Start copy them back. The tap number selects both the prelaunch
 * bit and the program slot (Number - 1), while the channel only selects the Starts entry.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
    internal class SwitchingTap : Tap, IConfigDevice
    {
        private readonly TapsStatePacket _tapsStatePacket;
        private readonly TapsPacket _tapsPacket;
        private readonly ConfigPacket _configPacket;
        private readonly PropertyMapper _mapper = new PropertyMapper();
        private const string ID = "SwitchingTap";
        private readonly FlatParams<byte> _flatParams;
        private List<double> _program;
        private int _start;
        private bool _prelaunch;
        public SwitchingTap(IInstrument instrument,int number, TapsStatePacket tapsStatePacket, TapsPacket tapsPacket, ConfigPacket configPacket, int channel)
            : base(instrument, number)
        {
            _tapsStatePacket = tapsStatePacket;
            _tapsStatePacket.Updated += PacketUpdated;
            MapTapState();

            _tapsPacket = tapsPacket;
            _configPacket = configPacket;
            _tapsPacket.Updated += PacketUpdated;
            _configPacket.Updated += PacketUpdated;
            _configPacket.StartChannelUpdated += StartChannelUpdated;
            MapTaps();
            // Starts holds the value as a Start enum while the property is an int, so the map
            // casts in both directions.
            _mapper[_configPacket].AddMap(
                d => Start = (int)d,
                () => (Start)Start,
                d => _configPacket.Starts[channel] = d,
                () => _configPacket.Starts[channel]);
            _flatParams = new FlatParams<byte>(this, instrument);
        }

        private void StartChannelUpdated(object sender, System.EventArgs e)
        {
            // Refreshes only the configuration packet's group, which updates Start from this tap's
            // channel.
            _mapper[_configPacket].ToOwner();
        }

        private void MapTapState()
        {
            // The measured temperature is the state packet's switching-valve field, not a field
            // indexed by tap number.
            _mapper[_tapsStatePacket].AddMap(
                 (double d) => MeasuredTemperature = d,
                 () => MeasuredTemperature,
                 d => _tapsStatePacket.SwitchingValveTemperature = d,
                 () => _tapsStatePacket.SwitchingValveTemperature);

        }

        private void MapTaps()
        {
            // Prelaunch is stored in the packet as one bit per tap; PrelaunchSetter and
            // RevertGetter translate between the bool and that bit.
            _mapper[_tapsPacket].AddMap(
               b => Prelaunch = b,
               () => Prelaunch, PrelaunchSetter, RevertGetter);

           // The program goes through SetProgram and GetProgramForPacket, so the packet side
           // always has exactly four values while the property holds a trimmed list.
           _mapper[_tapsPacket].AddMap(SetProgram, GetProgramForPacket,
                                            d => _tapsPacket.TapsPrograms[Number-1] = d, () => _tapsPacket.TapsPrograms[Number-1]);

        }

        protected double[] GetProgramForPacket()
        {
            // Pads with zeros to four entries and drops anything beyond: [5, 3] becomes [5, 3, 0,
            // 0].
            var list = Program.ToList();
            while (list.Count < 4)
            {
                list.Add(0);
            }
            return list.Take(4).ToArray();
        }
        protected void SetProgram(double[] program)
        {
            // Finds the last entry whose magnitude exceeds double.Epsilon, then keeps everything
            // up to it and always at least one entry: [5, 0, 3, 0] gives [5, 0, 3], and all zeros
            // give [0].
            int indexLast = -1;
            for (int i = 0; i < program.Length; i++)
            {
                if (System.Math.Abs(program[i]) > double.Epsilon) { indexLast = i; }
            }
            Program = program.Take(System.Math.Max(indexLast + 1, 1)).ToList();
        }

        private bool RevertGetter()
        {
            // Reads this tap's prelaunch bit; tap numbers outside 1..3 read as false.
            switch (Number)
            {
                case 1:return _tapsPacket.TapsPrelaunch.HasFlag(TapsPrelaunch.SwitchingTap1);
                case 2: return _tapsPacket.TapsPrelaunch.HasFlag(TapsPrelaunch.SwitchingTap2);
                case 3: return _tapsPacket.TapsPrelaunch.HasFlag(TapsPrelaunch.SwitchingTap3);
            }
            return false;
        }

        private void PrelaunchSetter(bool value)
        {
            // The decision uses the Prelaunch property, not the value argument. Setting ORs in
            // this tap's bit; clearing ANDs with the other two taps' bits, which also clears any
            // bits outside those three. For tap 2 with Tap1|Tap2 set and Prelaunch false, the
            // result is Tap1. Numbers outside 1..3 leave the packet unchanged.
            switch (Number)
            {
                case 1:
                    if (Prelaunch) { _tapsPacket.TapsPrelaunch |= TapsPrelaunch.SwitchingTap1; }
                    else { _tapsPacket.TapsPrelaunch &= TapsPrelaunch.SwitchingTap2 | TapsPrelaunch.SwitchingTap3; }
                    break;
                case 2:
                    if (Prelaunch) { _tapsPacket.TapsPrelaunch |= TapsPrelaunch.SwitchingTap2; }
                    else { _tapsPacket.TapsPrelaunch &= TapsPrelaunch.SwitchingTap1 | TapsPrelaunch.SwitchingTap3; }
                    break;
                case 3:
                    if (Prelaunch) { _tapsPacket.TapsPrelaunch |= TapsPrelaunch.SwitchingTap3; }
                    else { _tapsPacket.TapsPrelaunch &= TapsPrelaunch.SwitchingTap1 | TapsPrelaunch.SwitchingTap2; }
                    break;
            }
        }
        private void PacketUpdated(object sender, System.EventArgs e)
        {
            // Runs the mappings of whichever packet raised Updated.
            _mapper[sender].ToOwner();
        }

        public override void Dispose()
        {
            _tapsStatePacket.Updated -= PacketUpdated;
            _tapsPacket.Updated -= PacketUpdated;
            _configPacket.Updated -= PacketUpdated;
            _configPacket.StartChannelUpdated -= StartChannelUpdated;
            foreach (var param in FlatParams)
            {
                Instrument.RemoveParam(param);
            }
        }

        public override IEnumerable<IPacket<byte>> Packets
        {
            get
            {
                // Returns an empty array; the shared packets are written through TransferMode and
                // the mapper instead.
                return new IPacket<byte>[0];
            }

        }

        public override FlatParams<byte> FlatParams
        {
            get
            {
                return _flatParams;
            }

        }

        public override string Id
        {
            get
            {
                return ID;
            }
        }

        public override IEnumerable<IPacket<byte>> TransferMode()
        {
            // Writes Prelaunch and the padded program into the taps packet, then returns that
            // packet.
            _mapper[_tapsPacket].ToMember();
            return new IPacket<byte>[] { _tapsPacket };
        }

        [AssignedParameter(Alias = "Program")]
        public List<double> Program
        {
            get { return _program; }
            set { SetProperty(ref _program, value); }
        }

        /// <summary>
        /// Pads with zeros or drops trailing entries until the list has exactly count items. The
        /// given list is changed in place and returned: [1, 2] with a count of 4 becomes [1, 2, 0,
        /// 0].
        /// </summary>
        private List<double> CorrectProgram(List<double> source, int count)
        {
            while (source.Count < count)
            {
                source.Add(0);
            }
            while (source.Count > count)
            {
                source.RemoveAt(source.Count - 1);
            }
            return source;
        }

        [AssignedParameter]
        public int Start
        {
            get
            {
                return _start;
            }
            set
            {
                // Only a real change pushes the value into the configuration packet and signals it
                // through KickUpdated.
                if (SetProperty(ref _start, value))
                {
                    _mapper[_configPacket].ToMember();
                    _configPacket.KickUpdated();
                }
            }
        }
        [AssignedParameter]
        public bool Prelaunch
        {
            get
            {
                return _prelaunch;
            }
            set
            {
                SetProperty(ref _prelaunch, value);
            }
        }

        public void TransferConfig()
        {
            // Writes Start into this channel's Starts entry.
            _mapper[_configPacket].ToMember();
        }
    }
}
