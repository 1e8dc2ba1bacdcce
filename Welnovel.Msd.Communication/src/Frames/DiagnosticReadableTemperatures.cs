/*
 * Converts seven raw unsigned 16-bit words into scaled temperatures and one supply reading. The
 * read order alone decides which word feeds which property.
 */
using System.IO;

namespace Welnovel.Msd.Communication.Frames
{
	public class DiagnosticReadableTemperatures
	{
		internal void Read(BinaryReader reader)
		{
			// Raw count times a fixed step, times 100. For example, raw 28000 gives 28000 *
			// 0.000017852783203125 * 100 ≈ 49.99.
			DetTemp = reader.ReadUInt16() * 0.000017852783203125 * 100;
			GenTemp = reader.ReadUInt16() * 0.000017852783203125 * 100;
			VcbTemp = reader.ReadUInt16() * 0.000017852783203125 * 100;
			// These two use a plain 0.01 step, so raw 2500 gives 25.
			SrcTemp = reader.ReadUInt16() * 0.01;
			LinTemp = reader.ReadUInt16() * 0.01;
			// The raw word is offset by 32768 so that mid-scale becomes zero, then scaled, divided
			// by 0.00081 and shifted by 273. Raw 32768 gives exactly -273.
			McbTemp = ((reader.ReadUInt16() - 32768) * (1.17 / 32768.0)) / 0.00081 - 273;
			// Same step as the first three readings, but times 6.
			PsP5Va = reader.ReadUInt16() * 0.000017852783203125 * 6;
		}

		public double DetTemp { get; private set; }
		public double GenTemp { get; private set; }
		public double VcbTemp { get; private set; }
		public double SrcTemp { get; private set; }
		public double LinTemp { get; private set; }
		public double McbTemp { get; private set; }
		public double PsP5Va { get; private set; }

		#region Overrides of Object

		public override string ToString()
		{
			return new System.Text.StringBuilder()
				.Append("DetTemp = ").Append(DetTemp).AppendLine()
				.Append("GenTemp = ").Append(GenTemp).AppendLine()
				.Append("VcbTemp = ").Append(VcbTemp).AppendLine()
				.Append("SrcTemp = ").Append(SrcTemp).AppendLine()
				.Append("LinTemp = ").Append(LinTemp).AppendLine()
				.Append("McbTemp = ").Append(McbTemp).AppendLine()
				.Append("PsP5Va  = ").Append(PsP5Va).AppendLine().ToString();
		}

		#endregion
	}

}
