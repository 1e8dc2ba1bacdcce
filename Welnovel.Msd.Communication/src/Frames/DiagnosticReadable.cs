/*
 * Parses diagnostic frame 0x3 into five sub-readers plus a 16-bit digital pin word. Each
 * sub-object consumes its own slice of the payload, in the fixed order shown in Read. The
 * sub-objects are created once per instance and reused, so each Read overwrites the previous
 * values, and the voltage averaging state carries over from one read of the same instance to the
 * next. ToString joins their dumps under section headers.
 */
using System.IO;

namespace Welnovel.Msd.Communication.Frames
{
	public class DiagnosticReadable : IReadableFrame
	{
		private readonly DiagnosticReadableVoltages _voltages = new DiagnosticReadableVoltages();
		private readonly DiagnosticReadableTemperatures _temperatures = new DiagnosticReadableTemperatures();
		private readonly DiagnosticReadableVacuum _vacuum = new DiagnosticReadableVacuum();
		private readonly DiagnosticReadableTmp _tmp = new DiagnosticReadableTmp();
		private readonly DiagnosticReadableCounters _counters = new DiagnosticReadableCounters();

		public const byte Id = 0x3;

		#region Implementation of IReadableFrame

		byte IReadableFrame.Id { get { return Id; } }

		/// <summary>
		/// The call order must match the payload layout, because each sub-reader starts where the
		/// previous one stopped. Moving one call shifts every later field.
		/// </summary>
		void IReadableFrame.Read(System.IO.BinaryReader reader, FrameContext context)
		{
			Voltages.Read(reader, context);
			Temperatures.Read(reader);
			DigitalInOuts = (DigitalState)reader.ReadUInt16();
			Vacuum.Read(reader);
			Tmp.Read(reader);
			Counters.Read(reader);
			// Runs last because it needs DigitalInOuts, which is read from the middle of the
			// payload. The multiplier and dynode gains depend on the CiPsPresent pin.
			Voltages.PostCorrect(DigitalInOuts, context);
		}

		public DiagnosticReadableVoltages Voltages { get { return _voltages; } }
		public DiagnosticReadableTemperatures Temperatures { get { return _temperatures; } }
		public DigitalState DigitalInOuts { get; private set; }
		public DiagnosticReadableVacuum Vacuum { get { return _vacuum; } }
		public DiagnosticReadableTmp Tmp { get { return _tmp; } }
		public DiagnosticReadableCounters Counters { get { return _counters; } }

		#endregion

		#region Overrides of Object

		public override string ToString()
		{
			return new System.Text.StringBuilder()
				.AppendLine("--- Voltages").Append(Voltages).AppendLine()
				.AppendLine("--- Temperatures").Append(Temperatures).AppendLine()
				.AppendLine("--- DigitalInOuts").Append(DigitalInOuts).AppendLine().AppendLine()
				.AppendLine("--- Vacuum").Append(Vacuum).AppendLine()
				.AppendLine("--- TMP").Append(Tmp).AppendLine()
				.AppendLine("--- Counters").Append(Counters).AppendLine().ToString();
		}

		#endregion

	}

}
