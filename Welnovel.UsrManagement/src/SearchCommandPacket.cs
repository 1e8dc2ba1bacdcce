/*
 * Defines the discovery request that UsrProcessor.Search sends to the search address: Id 0x01 and
 * an empty body, so the datagram is just the header plus the trailing checksum byte.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.UsrManagement
{
    class SearchCommandPacket : NotifyPropertyChanged, IPacket<byte>
    {
        private const byte ID = 0x01;
        private static readonly byte MAXLength = new Lazy<byte>(() => new SearchCommandPacket().Length()).Value;

        public static string CommandPropertyName = "Command";
        private byte _command;
        public byte Command
        {
            get { return _command; }
            set { SetProperty(ref _command, value, CommandPropertyName); }
        }

        public byte Id
        {
            get { return ID; }
        }

        public byte MaxLength
        {
            get { return MAXLength; }
        }

        public event EventHandler Updated;

        /// <summary>
        /// Writes nothing, so Command is never sent.
        /// </summary>
        public void Serialize(Wrapper wrapper)
        {
        }
    }
}
