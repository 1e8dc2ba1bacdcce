/*
 * Holds a command byte followed by a four-byte version block under packet Id 0x01. Serialize
 * handles both directions with the same call order. After a read it raises Updated, so listeners
 * see both fields already set.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PassiveDevices.PyrolyticEvaporator
{
	public class DeviceCommandPacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
	{
		private const byte ID = 0x01;

		#region Команда

		public const string CommandPropertyName = "Command";

		private byte _command;

		#endregion

		#region Версия

		public const string VersionPropertyName = "Version";

		private byte[] _version;

		#endregion

		public void Serialize(Wrapper wrapper)
		{
			wrapper.AsByte(() => Command, b => Command = b);
			// Four bytes are exchanged for Version right after the command byte, so Version is the
			// second item in the layout.
			wrapper.AsBytes(4, () => Version, bytes => Version = bytes);

			if (wrapper is ReaderWrapper)
				RaiseUpdated();
		}
		
		public byte Command
		{
			get { return _command; }
			set { SetProperty(ref _command, value, CommandPropertyName); }
		}
		
		public byte[] Version
		{
			get { return _version; }
			set { SetProperty(ref _version, value, VersionPropertyName); }
		}

		public byte Id
		{
			get { return ID; }
		}

		public byte MaxLength { get; private set; }

		#region Updated

		public event EventHandler Updated;

		protected virtual void RaiseUpdated()
		{
			// Copying the delegate first means an unsubscribe between the null check and the call
			// cannot leave a null handler being invoked.
			EventHandler handler = Updated;

			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		#endregion
	}
}
