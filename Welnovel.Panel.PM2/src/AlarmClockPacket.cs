/*
 * Holds an alarm-clock setting packet and moves it to and from a byte stream through one Serialize
 * method that both reads and writes, depending on the Wrapper passed in. The layout is an activity
 * byte followed by nine 16-bit times, grouped clock by clock: three times for clock 1, then three
 * for clock 2, then three for clock 3. Every property setter raises a property-changed
 * notification, so bound views follow both user edits and values that arrive from a read. After a
 * read completes, the Updated event is raised once for the whole packet.
 */
namespace Welnovel.Panel.PM2
{
    using System;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives;
    using Welnovel.Panel.Common.ParamsModelPresenter;


    public class AlarmClockPacket : NotifyPropertyChanged, IPacket<Byte>
    {
        #region Constants

        /// <summary>
        /// Packet identifier exposed only through the explicit IPacket&lt;Byte&gt;.Id
        /// implementation, so callers see it only when they hold the object as IPacket&lt;Byte&gt;.
        /// </summary>
        private const Byte Id = 0x57;

        /// <summary>
        /// Measured once, during static initialization, by running Length() on a fresh default
        /// instance; every field here has a fixed width, so the default instance gives the full
        /// size.
        /// </summary>
        private static readonly Byte MaxLength = new Lazy<byte>(() => new AlarmClockPacket().Length()).Value;

        #endregion Constants


        #region IBinarySerializable Members

        /// <summary>
        /// Each call pairs a getter with a setter, so the same statement list serves both
        /// directions and the wrapper decides which side to use. The order of these calls is the
        /// wire order, so reordering or inserting a line changes the packet layout for both reading
        /// and writing.
        /// </summary>
        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Activity, activity => Activity = activity);
            wrapper.AsUInt16(() => AlarmClock1Time1, obj => AlarmClock1Time1 = obj);
            wrapper.AsUInt16(() => AlarmClock1Time2, obj => AlarmClock1Time2 = obj);
            wrapper.AsUInt16(() => AlarmClock1Time3, obj => AlarmClock1Time3 = obj);
            wrapper.AsUInt16(() => AlarmClock2Time1, obj => AlarmClock2Time1 = obj);
            wrapper.AsUInt16(() => AlarmClock2Time2, obj => AlarmClock2Time2 = obj);
            wrapper.AsUInt16(() => AlarmClock2Time3, obj => AlarmClock2Time3 = obj);
            wrapper.AsUInt16(() => AlarmClock3Time1, obj => AlarmClock3Time1 = obj);
            wrapper.AsUInt16(() => AlarmClock3Time2, obj => AlarmClock3Time2 = obj);
            wrapper.AsUInt16(() => AlarmClock3Time3, obj => AlarmClock3Time3 = obj);

            // Updated fires only after a read, and only after the last field has been assigned, so
            // handlers see a complete packet rather than a half-filled one; writing leaves
            // listeners untouched.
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


        private AlarmClockActivity _activity;

        /// <summary>
        /// Stored as an AlarmClockActivity value but carried as a single byte on the wire.
        /// </summary>
        public AlarmClockActivity Activity
        {
            get { return _activity; }
            set
            {
                var oldValue = _activity;
                _activity = value;
                OnPropertyChanged("Activity");
            }
        }

        private UInt16 _alarmClock1Time1;

        /// <summary>
        /// Times are named by clock number first, then slot number. The nine time properties differ
        /// only in backing field and notification name, and each name string must match its
        /// property for bindings to update.
        /// </summary>
        public UInt16 AlarmClock1Time1
        {
            get { return _alarmClock1Time1; }
            set
            {
                var oldValue = _alarmClock1Time1;
                _alarmClock1Time1 = value;
                OnPropertyChanged("AlarmClock1Time1");
            }
        }

        private UInt16 _alarmClock1Time2;

        public UInt16 AlarmClock1Time2
        {
            get { return _alarmClock1Time2; }
            set
            {
                var oldValue = _alarmClock1Time2;
                _alarmClock1Time2 = value;
                OnPropertyChanged("AlarmClock1Time2");
            }
        }

        private UInt16 _alarmClock1Time3;

        public UInt16 AlarmClock1Time3
        {
            get { return _alarmClock1Time3; }
            set
            {
                var oldValue = _alarmClock1Time3;
                _alarmClock1Time3 = value;
                OnPropertyChanged("AlarmClock1Time3");
            }
        }

        private UInt16 _alarmClock2Time1;

        public UInt16 AlarmClock2Time1
        {
            get { return _alarmClock2Time1; }
            set
            {
                var oldValue = _alarmClock2Time1;
                _alarmClock2Time1 = value;
                OnPropertyChanged("AlarmClock2Time1");
            }
        }

        private UInt16 _alarmClock2Time2;

        public UInt16 AlarmClock2Time2
        {
            get { return _alarmClock2Time2; }
            set
            {
                var oldValue = _alarmClock2Time2;
                _alarmClock2Time2 = value;
                OnPropertyChanged("AlarmClock2Time2");
            }
        }

        private UInt16 _alarmClock2Time3;

        public UInt16 AlarmClock2Time3
        {
            get { return _alarmClock2Time3; }
            set
            {
                var oldValue = _alarmClock2Time3;
                _alarmClock2Time3 = value;
                OnPropertyChanged("AlarmClock2Time3");
            }
        }

        private UInt16 _alarmClock3Time1;

        public UInt16 AlarmClock3Time1
        {
            get { return _alarmClock3Time1; }
            set
            {
                var oldValue = _alarmClock3Time1;
                _alarmClock3Time1 = value;
                OnPropertyChanged("AlarmClock3Time1");
            }
        }

        private UInt16 _alarmClock3Time2;

        public UInt16 AlarmClock3Time2
        {
            get { return _alarmClock3Time2; }
            set
            {
                var oldValue = _alarmClock3Time2;
                _alarmClock3Time2 = value;
                OnPropertyChanged("AlarmClock3Time2");
            }
        }

        private UInt16 _alarmClock3Time3;

        public UInt16 AlarmClock3Time3
        {
            get { return _alarmClock3Time3; }
            set
            {
                var oldValue = _alarmClock3Time3;
                _alarmClock3Time3 = value;
                OnPropertyChanged("AlarmClock3Time3");
            }
        }
    }
}
