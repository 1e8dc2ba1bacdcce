/*
 * Defines the packet with identifier 0x7F, whose whole payload is one UInt32 mapped to Seconds.
 * Serialize gives the wrapper both a getter and a setter, so one method covers whichever direction
 * the wrapper works in.
 */
namespace Welnovel.Panel.PM2
{
    using System;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    internal class ChromatographIsAlivePacket : NotifyPropertyChanged, IPacket<byte>
    {
        #region Характеристики пакета

        private const byte Id = 0x7F;

        #region Члены IPacket<byte>

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion

        /// <summary>
        /// Computed once at type initialization by measuring a freshly constructed instance. The
        /// payload is one fixed-size field, so the value does not depend on Seconds.
        /// </summary>
        private static readonly Byte MaxLength = new Lazy<Byte>(() => new ChromatographIsAlivePacket().Length()).Value;

        #endregion
        
        #region Данные

        public event EventHandler Updated;
        
        private uint _seconds;

        public UInt32 Seconds {
            get { return _seconds; }
            set { SetProperty(ref _seconds, value); }
        }

        #endregion

        #region Члены IBinarySerializable

        void IBinarySerializable.Serialize(Wrapper wrapper)
        {
            wrapper.AsUInt32(() => Seconds, s => Seconds = s);
        }

        #endregion
    }
}
