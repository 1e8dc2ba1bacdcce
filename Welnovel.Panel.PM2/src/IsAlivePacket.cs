/*
 * Keep-alive packet with id 0x00 and an empty body; Serialize reads and writes nothing.
 */
using System;
using System.ComponentModel;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    internal class IsAlivePacket : NotifyPropertyChanged, IPacket<byte>,INotifyPropertyChanged,IBinarySerializable
    {
        private const byte Id = 0x00;

        void IBinarySerializable.Serialize(Wrapper wrapper)
        {
        }

        byte IPacket<byte>.Id
        {
            get {  return Id;}
        }

        /// <summary>
        /// Computed once from a fresh instance; because the body is always empty, every instance
        /// has this same length.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => new IsAlivePacket().Length()).Value;
        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        public event EventHandler Updated;
    }
}
