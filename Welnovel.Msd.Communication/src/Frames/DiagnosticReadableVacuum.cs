/*
 * Decodes a six-byte vacuum diagnostic block from a BinaryReader into flag and scaled numeric
 * properties, and renders them as labelled text.
 */
using System.IO;

namespace Welnovel.Msd.Communication.Frames
{
	/// <summary>
	/// Six bytes; the last one holds more state bits.
	/// </summary>
	public class DiagnosticReadableVacuum
	{
		/// <summary>
		/// Consumes exactly six bytes in fixed order, so the reader must sit at the start of the
		/// block, and afterwards it sits just past it.
		/// </summary>
		internal void Read(BinaryReader reader)
		{
			State = (DiagnosticReadableVacuumState)reader.ReadByte();
			Config = (DiagnosticReadableVacuumConfig)reader.ReadByte();
			Valves = (VacuumValves)reader.ReadByte();
			// 0.05 V per count: 240 counts read 12 V.
			PsP12VRb = reader.ReadByte() * 0.05;
			// Fan duty as a percentage: 255 reads 100 %.
			Fan = (reader.ReadByte() * 100.0) / 255.0;
			// The sixth byte is shifted into bits 8 to 15 and ORed in, keeping the first byte's
			// low bits; first byte 0x01 and sixth byte 0x02 give 0x0201.
			State |= (DiagnosticReadableVacuumState)(reader.ReadByte() << 8);
		}
		public DiagnosticReadableVacuumState State { get; private set; }
		public DiagnosticReadableVacuumConfig Config { get; private set; }
		public VacuumValves Valves { get; private set; }
		public double PsP12VRb { get; private set; }
		public double Fan { get; private set; }

		#region Overrides of Object

		/// <summary>
		/// Prints one labelled line per property, including a trailing line break.
		/// </summary>
		public override string ToString()
		{
			return new System.Text.StringBuilder()
				.Append("State    = ").Append(State).AppendLine()
				.Append("Config   = ").Append(Config).AppendLine()
				.Append("Valves   = ").Append(Valves).AppendLine()
				.Append("PsP12VRb = ").Append(PsP12VRb).AppendLine()
				.Append("Fan      = ").Append(Fan).AppendLine().ToString();
		}

		#endregion
	}

}
