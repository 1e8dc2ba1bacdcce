/*
 * Defines the body shared by command packets sent to one device: its 6-byte MAC, then a 6-wide
 * user name and a 6-wide password, each property raising change notification through SetProperty.
 * Subclasses only supply the packet Id and a MaxLength computed once per type from a fresh
 * instance. UsrProcessor sends a ReadConfigurationPacket carrying the MAC taken from a search
 * reply.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.UsrManagement
{
    public abstract class BaseCommandPacket : NotifyPropertyChanged, IPacket<byte>
    {
        public const string MacAddressPropertyName = "MacAddress";
        private byte[] _macAddress;

        public const string UsrNamePropertyName = "UsrName";
        private string _usrName = "admin";
        public const string PasswordPropertyName = "Password";
        private string _password = "admin";

        public abstract byte Id { get; }
        public abstract byte MaxLength { get; }

        /// <summary>
        /// Field order here is the wire order; an override that appends fields must call this first
        /// to keep MAC, user name and password at the start of the body.
        /// </summary>
        public virtual void Serialize(Wrapper wrapper)
        {
            wrapper.AsBytes(6, () => MacAddress, b => MacAddress = b);
            wrapper.AsString(6, () => UsrName, s => UsrName = s);
            wrapper.AsString(6, () => Password, s => Password = s);

        }

        public event EventHandler Updated;

        public byte[] MacAddress
        {
            get { return _macAddress; }
            set { SetProperty(ref _macAddress, value, MacAddressPropertyName); }
        }

        public string UsrName
        {
            get { return _usrName; }
            set { SetProperty(ref _usrName, value, UsrNamePropertyName); }
        }

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value, PasswordPropertyName); }
        }
    }


    public class ReadConfigurationPacket : BaseCommandPacket
    {
        /// <summary>
        /// Value is read at once, so the length is computed once, during this type's static
        /// initialization, on a default instance.
        /// </summary>
        private static readonly byte MAXLength = new Lazy<byte>(() => new ReadConfigurationPacket().Length()).Value;
        public const byte ID = 0x03;
        public override byte Id { get { return ID; } }
        public override byte MaxLength { get { return MAXLength; } }
    }

    public class StoreSettingsPacket : BaseCommandPacket
    {
        private static readonly byte MAXLength = new Lazy<byte>(() => new StoreSettingsPacket().Length()).Value;
        public const byte ID = 0x04;
        public override byte Id { get { return ID; } }
        public override byte MaxLength { get { return MAXLength; } }
    }
}
