/*
 * Holds the two 16-bit operating-time counters read from the final slice of a diagnostic payload,
 * plus a text dump of them.
 */
using System.IO;

namespace Welnovel.Msd.Communication.Frames
{
	public class DiagnosticReadableCounters
	{

		public ushort ControllerOperatingTime { get; private set; }
		public ushort GeneratorOperatingTime { get; private set; }
		/// <summary>
		/// Consumes exactly four bytes: controller time first, then generator time.
		/// </summary>
		internal void Read(BinaryReader reader)
		{
			ControllerOperatingTime = reader.ReadUInt16();
			GeneratorOperatingTime = reader.ReadUInt16();
		}

		#region Overrides of Object

		public override string ToString()
		{
			return new System.Text.StringBuilder()
				.Append("ControllerOperatingTime = ").Append(ControllerOperatingTime).AppendLine()
				.Append("GeneratorOperatingTime  = ").Append(GeneratorOperatingTime).AppendLine().ToString();
		}

		#endregion
	}

}
