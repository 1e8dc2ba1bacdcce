/*
 * Gives two layouts for the same six stream valves. StreamValvePacket writes every valve's four
 * times, initial position and prelaunch first, then makes a second pass with each valve's turn-off
 * and waiting times. StreamValvePacketEx, with its own Id, keeps each valve's fields together and
 * sends the four times as 32-bit values at a finer scale. Both multiply stored times on write and
 * divide on read, and both raise Updated after a read through RaiseUpdated.
 */
namespace Welnovel.Panel.PM2
{
    using System;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives;
    using Welnovel.Panel.Common.ParamsModelPresenter;


    public class StreamValvePacket : NotifyPropertyChanged, IIgnorablePacket<Byte>, IPacket<Byte>
    {
        #region Constants

        /// <summary>
        /// Same value as ValvePacket's Id.
        /// </summary>
        private const Byte ID = 0x51;

        /// <summary>
        /// Measured once from a default base instance; the subclass keeps its own copy because its
        /// layout differs.
        /// </summary>
        private static readonly Byte ThisMaxLength = new Lazy<byte>(() => new StreamValvePacket().Length()).Value;

        #endregion Constants


        private readonly StreamValve[] _streamValves;

        public StreamValve[] StreamValves
        {
            get
            {
                return _streamValves;
            }
        }

        public StreamValvePacket()
        {
            // Six valves are fixed at construction. The field is read-only and has no setter,
            // though individual array entries can still be replaced.
            _streamValves = new[]
            {
                new StreamValve(),
                new StreamValve(),
                new StreamValve(),
                new StreamValve(),
                new StreamValve(),
                new StreamValve()
            };
        }

        #region IBinarySerializable Members

        public virtual void Serialize(Wrapper wrapper)
        {
            foreach (var valve in StreamValves)
            {
                // Exactly four time slots go on the wire per valve, whatever the length of Times:
                // a shorter array is padded with zeros, and entries past the fourth are never
                // sent.
                for (Int32 i = 0; i < 4; i++)
                {
                    var time = i;
                    // A slot past the end of the array is written as zero and its read value is
                    // dropped, the same as in ValvePacket.
                    if (time >= valve.Times.Length)
                        wrapper.AsUInt16(() => 0, d => { });
                    else
                        wrapper.AsUInt16(() => valve.Times[time] * 60, d => valve.Times[time] = d / 60);
                }
                wrapper.AsByte(() => valve.InitialPosition, obj => valve.InitialPosition = obj);
                wrapper.AsByte(() => valve.Prelaunch, obj => valve.Prelaunch = obj);
            }

            // Turn-off and waiting times follow only after all six first blocks, so the two loops
            // must stay in this order; merging them would change the layout.
            foreach (var valve in StreamValves)
            {
                //min => second
                wrapper.AsUInt16(() => valve.TurnOffTime * 60, d => valve.TurnOffTime = d / 60);
                // Same scaling by 60: a WaitingTime of 2.5 becomes 150 on the wire.
                wrapper.AsUInt16(() => valve.WaitingTime * 60, d => valve.WaitingTime = d / 60);
            }

            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        #endregion IBinarySerializable Members

        /// <summary>
        /// Lets the subclass raise Updated, because an event can only be invoked from the class
        /// that declares it.
        /// </summary>
        protected void RaiseUpdated()
        {
            PacketHelper.RaiseUpdated(Updated, this);
        }

        #region Events

        public event EventHandler Updated;

        #endregion Events


        #region Packets

        /// <summary>
        /// Virtual, so StreamValvePacketEx can report its own Id and size.
        /// </summary>
        public virtual byte Id
        {
            get
            {
                return ID;
            }
        }

        public virtual byte MaxLength
        {
            get
            {
                return ThisMaxLength;
            }
        }

        /// <summary>
        /// A plain settable flag; it is not part of the serialized data.
        /// </summary>
        public bool Ignore
        {
            get;
            set;
        }
        #endregion Packets

        /// <summary>
        /// Holds one valve's settings. Notifications use the public name fields below, so changing
        /// those strings changes what listeners receive.
        /// </summary>
        public class StreamValve : NotifyPropertyChanged
        {
            #region Fields
            private Double[] _times;

            private UInt16 _initialPosition;

            private UInt16 _prelaunch;

            private Double _turnOffTime;

            private Double _waitingTime;

            public string InitialPositionPropertyName = "InitialPosition";

            public string TurnOffTimePropertyName = "TurnOffTime";

            public string WaitingTimePropertyName = "WaitingTime";

            #endregion Fields

            public StreamValve()
            {
                _times = new Double[4];
            }

            public Double[] Times
            {
                get { return _times; }
                set
                {
                    var oldValue = _times;
                    _times = value;
                    OnPropertyChanged("Times");
                }
            }

            /// <summary>
            /// Stored as 16 bits but serialized through AsByte in both layouts.
            /// </summary>
            public UInt16 InitialPosition
            {
                get { return _initialPosition; }
                set
                {
                    var oldValue = _initialPosition;
                    _initialPosition = value;
                    OnPropertyChanged(InitialPositionPropertyName);
                }
            }

            public UInt16 Prelaunch
            {
                get { return _prelaunch; }
                set
                {
                    var oldValue = _prelaunch;
                    _prelaunch = value;
                    OnPropertyChanged("Prelaunch");
                }
            }

            public Double TurnOffTime
            {
                get { return _turnOffTime; }
                set
                {
                    var oldValue = _turnOffTime;
                    _turnOffTime = value;
                    OnPropertyChanged(TurnOffTimePropertyName);
                }
            }

            public Double WaitingTime
            {
                get { return _waitingTime; }
                set
                {
                    var oldValue = _waitingTime;
                    _waitingTime = value;
                    OnPropertyChanged(WaitingTimePropertyName);
                }
            }
        }
    }

    public class StreamValvePacketEx : StreamValvePacket
    {
        public override byte Id
        {
            get
            {
                return 0xF2;
            }
        }

        /// <summary>
        /// Keeps each valve's fields together: four 32-bit times scaled by 600 (1.5 becomes 900),
        /// then initial position and prelaunch as bytes, then turn-off and waiting times as 16-bit
        /// values scaled by 60.
        /// </summary>
        public override void Serialize(Wrapper wrapper)
        {
            for (int i = 0; i < StreamValves.Length; i++)
            {
                var valve = StreamValves[i];
                for (Int32 j = 0; j < 4; j++)
                {
                    var time = j;
                    if (time >= valve.Times.Length)
                        wrapper.AsUInt32(() => 0, d => { });
                    else
                        wrapper.AsUInt32(() => valve.Times[time] * (600), d => valve.Times[time] = d / (600));
                }
                wrapper.AsByte(() => valve.InitialPosition, obj => valve.InitialPosition = obj);
                wrapper.AsByte(() => valve.Prelaunch, obj => valve.Prelaunch = obj);

                //min => second
                wrapper.AsUInt16(() => valve.TurnOffTime * 60, d => valve.TurnOffTime = d / 60);
                wrapper.AsUInt16(() => valve.WaitingTime * 60, d => valve.WaitingTime = d / 60);
            }

            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        /// <summary>
        /// Overridden so the reported size is measured on this layout, not the base one.
        /// </summary>
        public override byte MaxLength
        {
            get
            {
                return ThisMaxLength;
            }
        }

        private static readonly Byte ThisMaxLength = new Lazy<byte>(() => new StreamValvePacketEx().Length()).Value;
    }
}
