/*
 * Describes a device's reply to the discovery request: board type and id, IPv4 address, 6-byte
 * MAC, firmware version and a 16-wide name, each property raising change notification through
 * SetProperty. UsrProcessor registers one shared instance with its PacketSerializer. When an
 * incoming datagram deserializes as this type, it sends a ReadConfigurationPacket carrying this
 * MAC to the search address.
 */
using System;
using System.Net;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.UsrManagement
{
    public class SearchResponsePacket : NotifyPropertyChanged, IPacket<byte>
    {
        /// <summary>
        /// Computed once during static initialization from a fresh instance; the defaults
        /// IPAddress.Any and six zero bytes let that instance be written, since Serialize calls
        /// GetAddressBytes on IpAddress.
        /// </summary>
        private static readonly byte MAXLength = new Lazy<byte>(() => new SearchResponsePacket().Length()).Value;
        public byte MaxLength
        {
            get { return MAXLength; }
        }

        public event EventHandler Updated;

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => BoardType, b => BoardType = b);
            wrapper.AsByte(() => BoardId, b => BoardId = b);
            wrapper.AsBytes(4, () => IpAddress.GetAddressBytes(), b => IpAddress = new IPAddress(b));
            wrapper.AsBytes(6, () => MacAddress, b => MacAddress = b);
            wrapper.AsUInt32(() => FirmwareVersion, u => FirmwareVersion = u);
            wrapper.AsString(16, () => Name, s => Name =s);
        }

        public static string BoardTypePropertyName = "BoardType";
        private byte _boardType;
        public byte BoardType
        {
            get { return _boardType; }
            set { SetProperty(ref _boardType, value, BoardTypePropertyName); }
        }

        public static string BoardIdPropertyName = "BoardId";
        private byte _boardId;
        public byte BoardId
        {
            get { return _boardId; }
            set { SetProperty(ref _boardId, value, BoardIdPropertyName); }
        }

        public static string IpAddressPropertyName = "IpAddress";
        private IPAddress _ipAddress = IPAddress.Any;
        public IPAddress IpAddress
        {
            get { return _ipAddress; }
            set { SetProperty(ref _ipAddress, value, IpAddressPropertyName); }
        }

        public static string MacAddressPropertyName = "MacAddress";
        private byte[] _macAddress = new byte[6];
        public byte[] MacAddress
        {
            get { return _macAddress; }
            set { SetProperty(ref _macAddress, value, MacAddressPropertyName); }
        }

        public static string FirmwareVersionPropertyName = "FirmwareVersion";
        private uint _firmwareVersion;
        public uint FirmwareVersion
        {
            get { return _firmwareVersion; }
            set { SetProperty(ref _firmwareVersion, value, FirmwareVersionPropertyName); }
        }

        public static string NamePropertyName = "Name";
        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, NamePropertyName); }
        }

        /// <summary>
        /// This is the same Id as SearchCommandPacket; it is get-only and not part of the body.
        /// </summary>
        public byte Id { get; } = 0x01;
    }
}
