/*
 * Reads a counter byte followed by as many samples as the payload holds, each sample being a
 * composite of type T. Samples are created through Activator.CreateInstance, so T needs a public
 * parameterless constructor. Id is a settable property here, so one class can serve several packet
 * ids.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using JetBrains.Annotations;

namespace Welnovel.Panel.PM2
{
	public class MeasuredPacket<T> : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
		where T : Sample
	{
		private static readonly byte MaxLength = new Lazy<byte>(() => ((IBinarySerializable) new MeasuredPacket<T>(4)).Length()).Value;
		private byte _id;
		private byte _counter;

		[NotNull]
		private readonly List<T> _samples = new List<T>();

		public MeasuredPacket(int samplesCount = 4)
		{
		}

		public void Serialize(Wrapper wrapper)
		{
			wrapper.AsByte(() => this.Counter, b => this.Counter = b);
			// The list is cleared and refilled under a lock on itself. Samples returns this same
			// list, so callers enumerating it must take the same lock to avoid seeing it change.
			lock (this._samples)
			{
				this._samples.Clear();
				// Stops once three or fewer bytes remain. With Size 20 and the counter read at
				// position 1, samples are read while the position is 16 or less.
				while (wrapper.Position + 3L < wrapper.Size)
				{
					var item = Activator.CreateInstance<T>();
					wrapper.AsComposite(item);
					this._samples.Add(item);
				}

				if (wrapper is ReaderWrapper)
				{
					PacketHelper.RaiseUpdated(this.Updated, this);
				}
			}
		}

		public byte Id
		{
			get { return this._id; }
			set { this.SetProperty(ref this._id, value); }
		}

		public byte Counter
		{
			get { return this._counter; }
			set { this.SetProperty(ref this._counter, value); }
		}

		public IEnumerable<T> Samples
		{
			get { return this._samples; }
		}

		byte IPacket<byte>.MaxLength
		{
			get { return MaxLength; }
		}

		public event EventHandler Updated;
	}
}
