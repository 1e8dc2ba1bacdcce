/*
 * Decodes the turbo pump block of a diagnostic payload: speed, a 32-bit state word cast to the
 * state enum, two single-byte temperatures, and three signed link readings in tenths.
 */
using System.IO;

namespace Welnovel.Msd.Communication.Frames
{
	public class DiagnosticReadableTmp
	{
		/// <summary>
		/// Consumes 14 bytes in the order 2 + 4 + 1 + 1 + 2 + 2 + 2. Reordering the reads misaligns
		/// the counters block that follows.
		/// </summary>
		internal void Read(BinaryReader reader)
		{
			MotorSpeed = reader.ReadUInt16();
			State = (DiagnosticReadableTmpState)reader.ReadUInt32();
			MotorTemperature = reader.ReadByte();
			ControllerTemperature = reader.ReadByte();
			// Read as signed values so that negative link readings keep their sign. Raw -25 gives
			// -2.5.
			LinkVoltage = reader.ReadInt16() * 0.1;
			LinkCurrent = reader.ReadInt16() * 0.1;
			LinkPower = reader.ReadInt16() * 0.1;
		}
		public double MotorSpeed { get; private set; }
		public DiagnosticReadableTmpState State { get; private set; }
		public double MotorTemperature { get; private set; }
		public double ControllerTemperature { get; private set; }
		public double LinkVoltage { get; private set; }
		public double LinkCurrent { get; private set; }
		public double LinkPower { get; private set; }

		#region Overrides of Object

		public override string ToString()
		{
			return new System.Text.StringBuilder()
				.Append("MotorSpeed            = ").Append(MotorSpeed).AppendLine()
				.Append("State                 = ").Append(State).AppendLine()
				.Append("MotorTemperature      = ").Append(MotorTemperature).AppendLine()
				.Append("ControllerTemperature = ").Append(ControllerTemperature).AppendLine()
				.Append("LinkVoltage           = ").Append(LinkVoltage).AppendLine()
				.Append("LinkCurrent           = ").Append(LinkCurrent).AppendLine()
				.Append("LinkPower             = ").Append(LinkPower).AppendLine().ToString();
		}

		#endregion
	}

}
