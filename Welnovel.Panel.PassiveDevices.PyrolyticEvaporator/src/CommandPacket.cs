/*
 * Wraps one Command as a single-byte payload with packet Id 0x03. Serialize casts the enum to a
 * byte when writing and casts the received byte back when reading, so a byte outside the four
 * named codes still becomes a Command value.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PassiveDevices.PyrolyticEvaporator
{
	public class CommandPacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
	{
		#region Команда

		public const string CommandPropertyName = "Command";

		private Command _command;

		#endregion

		public void Serialize(Wrapper wrapper)
		{
			wrapper.AsByte(() => (byte)Command, b => Command = (Command)b);
		}

		public Command Command
		{
			get { return _command; }
			set { SetProperty(ref _command, value, CommandPropertyName); }
		}

		public byte Id
		{
			get { return 0x03; }
		}

		public byte MaxLength { get; private set; }

		public event EventHandler Updated;
	}
}
