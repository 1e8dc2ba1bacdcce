/*
 * Exchanges two dates, each as day, month and year bytes, plus an active flag. Writing sends only
 * the first date (Day, Month, Year) and returns before the rest, so Updated is never raised on
 * that path. Reading takes the first date, the second (RealDay, RealMonth, RealYear) and IsActive,
 * then raises Updated. Day and month values are clamped by ToRange on every set, including values
 * arriving from the wire.
 */
namespace Welnovel.Panel.PM2
{
    using System;

    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    public class ProtectionPacket : NotifyPropertyChanged, IPacket<byte>
    {
        private const byte Id = 0x5B;
        private byte _year;
        /// <summary>
        /// Day and month start at 1, so the defaults already lie inside the ranges the setters
        /// enforce; years start at 0.
        /// </summary>
        private byte _day = 1;
        private byte _month = 1;
        private byte _realYear;

        private byte _realDay = 1;
        private byte _realMonth = 1;
        private bool _isActive;

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => this.Day, b => this.Day = b);
            wrapper.AsByte(() => this.Month, b => this.Month = b);
            wrapper.AsByte(() => this.Year, b => this.Year = b);
            // Returning here keeps the outgoing frame to the first three bytes.
            if (wrapper is WriterWrapper)
            {
                return;
            }
            wrapper.AsByte(() => this.RealDay, b => this.RealDay = b);
            wrapper.AsByte(() => this.RealMonth, b => this.RealMonth = b);
            wrapper.AsByte(() => this.RealYear, b => this.RealYear = b);

            wrapper.AsByte(() => this.IsActive, b => this.IsActive = b);

            if (wrapper is ReaderWrapper)
            {
                PacketHelper.RaiseUpdated(this.Updated, this);
            }
        }

        public event EventHandler Updated;

        /// <summary>
        /// Out-of-range input is clamped, not rejected, so assigning 0 stores 1.
        /// </summary>
        public byte Day
        {
            get { return _day; }
            set { this.SetProperty(ref _day, ToRange(value, 1, 31)); }
        }

        public byte Month
        {
            get { return _month; }
            set { this.SetProperty(ref _month, ToRange(value, 1, 12)); }
        }

        public byte Year
        {
            get { return _year; }
            set { this.SetProperty(ref _year, value); }
        }

        public byte RealDay
        {
            get { return _realDay; }
            set { this.SetProperty(ref _realDay, ToRange(value, 1, 31)); }
        }

        public byte RealMonth
        {
            get { return _realMonth; }
            set { this.SetProperty(ref _realMonth, ToRange(value, 1, 12)); }
        }

        public byte RealYear
        {
            get { return _realYear; }
            set { this.SetProperty(ref _realYear, value); }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { this.SetProperty(ref _isActive, value); }
        }

        #region IPacket

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        private static readonly byte MaxLength = new Lazy<byte>(() => new ProtectionPacket().Length()).Value;

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion

        /// <summary>
        /// Clamps source into min..max: a day of 0 becomes 1, a day of 40 becomes 31, and a month
        /// of 13 becomes 12.
        /// </summary>
        private static byte ToRange(byte source, byte min, byte max)
        {
            return Math.Max(Math.Min(source, max), min);
        }
    }
}
