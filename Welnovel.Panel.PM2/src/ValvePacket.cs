/*
 * Holds four valves, each with four time slots and a prelaunch value, serialized valve by valve by
 * one Serialize method that works in both directions. Times are multiplied by 60 when written and
 * divided by 60 when read, and Updated is raised after a read. Its Id has the same value as
 * StreamValvePacket's.
 */
namespace Welnovel.Panel.PM2
{
    using System;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives;
    using Welnovel.Panel.Common.ParamsModelPresenter;


    public class ValvePacket : NotifyPropertyChanged, IIgnorablePacket<Byte>, IPacket<Byte>
    {
        #region Constants

        private const Byte Id = 0x51;

        private static readonly Byte MaxLength = new Lazy<Byte>(() => new ValvePacket().Length()).Value;

        #endregion Constants


        private readonly Valve[] _valves;

        public Valve[] Valves
        {
            get
            {
                return _valves;
            }
        }

        /// <summary>
        /// Four valves are created up front. The field is read-only, so the count stays fixed while
        /// each valve's values change.
        /// </summary>
        public ValvePacket()
        {
            _valves = new[]
            {
                new Valve(),
                new Valve(),
                new Valve(),
                new Valve()
            };
        }

        #region IBinarySerializable Members

        public void Serialize(Wrapper wrapper)
        {
            foreach (var valve in Valves)
            {
                // Four slots always go out per valve, and a Times array longer than four has its
                // extra entries left off the wire. For example, a time of 2.5 is written as 150.
                for (Int32 i = 0; i < 4; i++)
                {
                    var time = i;
                    // A slot past the end of the array is written as zero and its read value
                    // is dropped.
                    if (time >= valve.Times.Length)
                        wrapper.AsUInt16(() => 0, d => { });
                    else
                        wrapper.AsUInt16(() => valve.Times[time] * 60, d => valve.Times[time] = d / 60);
                }
                // Prelaunch goes out as a full 16-bit value here, unlike StreamValvePacket, which
                // sends it as one byte, so each valve takes five 16-bit values.
                wrapper.AsUInt16(() => valve.Prelaunch, obj => valve.Prelaunch = obj);
            }

            if (wrapper is ReaderWrapper)
                PacketHelper.RaiseUpdated(Updated, this);
        }

        #endregion IBinarySerializable Members

        #region Events

        public event EventHandler Updated;

        #endregion Events


        #region IPacket<byte> Members

        Byte IPacket<Byte>.Id
        {
            get { return Id; }
        }

        Byte IPacket<Byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion IPacket<byte> Members


        #region IPacketEx Members

        /// <summary>
        /// Not serialized; it is simply held for whoever checks IIgnorablePacket.
        /// </summary>
        public bool Ignore
        {
            get;
            set;
        }

        #endregion IPacketEx Members


        /// <summary>
        /// Holds one valve's times and prelaunch. Times can be replaced with an array of any
        /// length, and Serialize pads it with zeros or ignores entries beyond four.
        /// </summary>
        public class Valve : NotifyPropertyChanged
        {
            private Double[] _times;

            private UInt16 _prelaunch;

            public Valve()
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
        }
    }
}
