/*
 * Two status bytes under packet Id 0x02: the current stage first, then the accident code.
 * Serialize covers both directions through the wrapper, exchanging the bytes in that order. Each
 * setter passes its name constant to SetProperty.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PassiveDevices.PyrolyticEvaporator
{
	public class StagePacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
	{
		private const byte ID = 0x02;

		#region Стадия

		public const string StagePropertyName = "Stage";

		private byte _stage;

		#endregion

		#region Авария

		public const string AccidentPropertyName = "Accident";

		private byte _accident;

		#endregion

		public void Serialize(Wrapper wrapper)
		{
			// Stage must stay the first byte and Accident the second, because swapping the calls
			// swaps the meaning of the two received bytes.
			wrapper.AsByte(
				() => Stage,
				b => Stage = b);

			wrapper.AsByte(
				() => Accident,
				b => Accident = b);
		}
		
		public byte Stage
		{
			get { return _stage; }
			set { SetProperty(ref _stage, value, StagePropertyName); }
		}
		
		public byte Accident
		{
			get { return _accident; }
			set { SetProperty(ref _accident, value, AccidentPropertyName); }
		}

		public byte Id
		{
			get { return ID; }
		}

		public byte MaxLength { get; private set; }

		public event EventHandler Updated;
	}
}
