/*
 * Builds vacuum command frames (id 0x5) in one reusable buffer. Each builder method truncates the
 * buffer, writes a command byte and its argument, and returns the same object for sending. Write
 * copies the buffer out, and Command exposes its first byte so VacuumReadable.IsAck can match the
 * echo. Because the buffer is shared, a built frame must be sent before the next builder call
 * overwrites it.
 */
using System;
using System.IO;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Frames
{
	internal class VacuumWritable : IWritableFrame, IDisposable
	{
		private readonly BinaryWriter _writer = new BinaryWriter(new MemoryStream(1024), Globals.Encoding);

		public const byte Id = 0x5;

		#region Implementation of IWritableFrame

		byte IWritableFrame.Id { get { return Id; } }

		void IWritableFrame.Write(BinaryWriter writer, FrameContext context)
		{
			// Building leaves the position at the end, and CopyTo reads from the position onwards.
			// Without this rewind, nothing would be copied.
			_writer.BaseStream.Position = 0;
			_writer.BaseStream.CopyTo(writer.BaseStream);
		}

		public void Dispose()
		{
			_writer.Dispose();
		}

		#endregion

		internal byte Command
		{
			get
			{
				var stream = (MemoryStream)_writer.BaseStream;
				// An empty buffer reports command 0.
				return stream.Length <= 0 ? (byte)0x00 : stream.GetBuffer()[0];
			}
		}

		private void WriteCommand(byte command)
		{
			// Clearing first drops the argument bytes of the previous command, so the new frame
			// carries only what is written next.
			_writer.BaseStream.SetLength(0);
			_writer.Write(command);
		}

		public IWritableFrame QueryVersion()
		{
			WriteCommand(0x02);
			return this;
		}

		public IWritableFrame OpenValves(VacuumValves valves)
		{
			WriteCommand(0x03);
			_writer.Write((byte)valves);
			return this;
		}

		public IWritableFrame EnableTurboMolecularPump(bool enable)
		{
			WriteCommand(0x04);
			_writer.Write((byte)(enable ? 1 : 0));
			return this;
		}

		public IWritableFrame QueryTurboMolecularPump(byte[] command)
		{
			WriteCommand(0x05);
			// The caller's bytes go out unchanged after 0x05. A null array throws from
			// BinaryWriter.
			_writer.Write(command);
			return this;
		}

		public IWritableFrame QueryCounters()
		{
			WriteCommand(0x09);
			return this;
		}

		public IWritableFrame ResetCounters(VacuumCounters reset)
		{
			// Power and All cannot be reset. A nonzero value in either throws before the buffer is
			// touched.
			if (reset.Power != 0 || reset.All != TimeSpan.Zero)
			{
				throw new ArgumentOutOfRangeException("reset");
			}
			WriteCommand(0x0A);
			// Each remaining counter sets its own flag, Bit2 for Pump through Bit7 for Ion, when
			// its duration is nonzero. For example, only Mult and Oil nonzero sets Bit3 and Bit6.
			var counters = 0;
			counters = Bits.Bit2.SetOrClear(counters, reset.Pump != TimeSpan.Zero);
			counters = Bits.Bit3.SetOrClear(counters, reset.Mult != TimeSpan.Zero);
			counters = Bits.Bit4.SetOrClear(counters, reset.Fil1 != TimeSpan.Zero);
			counters = Bits.Bit5.SetOrClear(counters, reset.Fil2 != TimeSpan.Zero);
			counters = Bits.Bit6.SetOrClear(counters, reset.Oil != TimeSpan.Zero);
			counters = Bits.Bit7.SetOrClear(counters, reset.Ion != TimeSpan.Zero);
			_writer.Write((byte)counters);
			return this;
		}

		public IWritableFrame QueryLoader()
		{
			WriteCommand(0xFD);
			return this;
		}

		public IWritableFrame QueryHardware()
		{
			WriteCommand(0xFE);
			return this;
		}

		#region Overrides of Object

		/// <summary>
		/// Dumps only the written bytes as hex pairs, because GetBuffer can be longer than Length.
		/// </summary>
		public override string ToString()
		{
			var stream = (MemoryStream)_writer.BaseStream;
			return BitConverter.ToString(stream.GetBuffer(), 0, (int)stream.Length) + Environment.NewLine;
		}

		#endregion
	}

}
