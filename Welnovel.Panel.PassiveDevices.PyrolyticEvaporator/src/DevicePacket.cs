/*
 * Carries two status bytes, periphery state then crash flags, under packet Id 0x02. One Serialize
 * method covers writing and reading through the wrapper, and Updated fires only after a read has
 * set both properties.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PassiveDevices.PyrolyticEvaporator
{
	public class DevicePacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
	{
		/// <summary>
		/// This private constant takes the name Id, so the interface member below is implemented
		/// explicitly and is reachable only through IPacket&lt;byte&gt;.
		/// </summary>
		private const byte Id = 0x02;

		#region Состояние периферии

		public const string PeripheryPropertyName = "Periphery";

		private byte _periphery;

		#endregion

		#region Аварии

		public const string CrashPropertyName = "Crash";

		private byte _crash;

		#endregion

		public void Serialize(Wrapper wrapper)
		{
			wrapper.AsByte(() => Periphery, b => Periphery = b);
			wrapper.AsByte(() => Crash, b => Crash = b);

			if (wrapper is ReaderWrapper && Updated != null)
				Updated(this, new EventArgs());
		}

		byte IPacket<byte>.Id
		{
			get { return Id; }
		}

		public byte MaxLength { get; private set; }

		public event EventHandler Updated;
		
		public byte Periphery
		{
			get { return _periphery; }
			set { SetProperty(ref _periphery, value, PeripheryPropertyName); }
		}

		public byte Crash
		{
			get { return _crash; }
			set { SetProperty(ref _crash, value, CrashPropertyName); }
		}
	}
}
