/*
 * Buffers the payload of a vacuum reply frame (id 0x5) and lets the caller decode it with one of
 * the IsAck or Get methods. Each of these first checks a leading byte. Read replaces and rewinds
 * the buffer, and every decode method reads forward from the current position. Call exactly one
 * decoder after each Read, because a second one starts where the first stopped. A mismatched
 * leading byte returns null or false with that byte already consumed.
 */
using System;
using System.IO;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Frames
{
	internal class VacuumReadable : IReadableFrame, IDisposable
	{
		private readonly BinaryReader _reader = new BinaryReader(new MemoryStream(1024), Globals.Encoding);

		public const byte Id = 0x5;

		#region Implementation of IReadableFrame

		byte IReadableFrame.Id { get { return Id; } }

		void IReadableFrame.Read(BinaryReader reader, FrameContext context)
		{
			// Truncating first ensures a shorter reply keeps no bytes from the previous one.
			_reader.BaseStream.SetLength(0);
			// Copies the rest of the source stream from its current position onwards.
			reader.BaseStream.CopyTo(_reader.BaseStream);
			_reader.BaseStream.Position = 0;
		}

		public void Dispose()
		{
			_reader.Dispose();
		}

		#endregion

		public bool IsAck(VacuumWritable frame)
		{
			// An acknowledgement is a zero byte followed by the echoed command byte. A nonzero
			// first byte or a null frame returns false without reading the second byte.
			return _reader.ReadByte() == 0 && (frame != null && _reader.ReadByte() == frame.Command);
		}

		public string GetVersion()
		{
			// Asking for the full stream length reads whatever remains after command byte 2, so
			// the version string is the rest of the payload.
			return _reader.ReadByte() == 2 ? Globals.Encoding.GetString(_reader.ReadBytes((int)_reader.BaseStream.Length)) : null;
		}

		public byte[] ReadTurboMolecularPump()
		{
			// Returns the raw remainder after command byte 5. Callers decode the pump reply
			// themselves.
			return _reader.ReadByte() == 5 ? _reader.ReadBytes((int)_reader.BaseStream.Length) : null;
		}

		public VacuumCounters GetCounters()
		{
			// Command 9 is followed by eight 3-byte fields. Power stays a count, and the other
			// seven are taken as minutes.
			if (_reader.ReadByte() != 9)
			{
				return null;
			}

			var counters = new VacuumCounters
			{
				Power = (uint)_reader.ReadBytes(3).ToInt64(),
				All = TimeSpan.FromMinutes(_reader.ReadBytes(3).ToInt64()),
				Pump = TimeSpan.FromMinutes(_reader.ReadBytes(3).ToInt64()),
				Mult = TimeSpan.FromMinutes(_reader.ReadBytes(3).ToInt64()),
				Fil1 = TimeSpan.FromMinutes(_reader.ReadBytes(3).ToInt64()),
				Fil2 = TimeSpan.FromMinutes(_reader.ReadBytes(3).ToInt64()),
				Oil = TimeSpan.FromMinutes(_reader.ReadBytes(3).ToInt64()),
				Ion = TimeSpan.FromMinutes(_reader.ReadBytes(3).ToInt64()),
			};
			// Oil and Ion arrive as positions and are stored as All minus them. For example, All
			// of 1000 minutes and Oil of 400 minutes give Oil of 600 minutes.
			counters.Oil = counters.All - counters.Oil;
			counters.Ion = counters.All - counters.Ion;
			return counters;
		}

		public VacuumLoader GetLoader()
		{
			// Command 0xFD is followed by two 16-bit sizes and then the version text, which takes
			// the rest of the payload.
			if (_reader.ReadByte() != 0xFD)
			{
				return null;
			}
			return new VacuumLoader
			{
				FlashSize = _reader.ReadUInt16(),
				EepromSize = _reader.ReadUInt16(),
				Version = Globals.Encoding.GetString(_reader.ReadBytes((int)_reader.BaseStream.Length)),
			};
		}

		public VacuumHardware GetHardware()
		{
			// Command 0xFE is followed by a 4-byte id, an 8-byte serial text, type, hardware
			// version, and a zero-terminated name.
			if (_reader.ReadByte() != 0xFE)
			{
				return null;
			}
			return new VacuumHardware
			{
				UniqueId = _reader.ReadUInt32(),
				SerialId = Globals.Encoding.GetString(_reader.ReadBytes(8)),
				Type = _reader.ReadUInt16(),
				HardVersion = _reader.ReadUInt16(),
				Name = _reader.BaseStream.ReadString('\0'),
			};
		}

		#region Overrides of Object

		/// <summary>
		/// GetBuffer can be longer than the data, so only Length bytes are dumped as hex pairs.
		/// </summary>
		public override string ToString()
		{
			var stream = (MemoryStream)_reader.BaseStream;
			return BitConverter.ToString(stream.GetBuffer(), 0, (int)stream.Length) + Environment.NewLine;
		}

		#endregion
	}

}
