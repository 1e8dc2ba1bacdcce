/*
 * Turns the voltage block of a diagnostic payload into engineering values. The block holds six
 * groups of eight signed words plus two skipped words. Each group is scaled to volts, then
 * normalised by its own running reference average and by a ground average shared across groups.
 * Fixed gains, chosen by electronics generation or hardware version, convert the normalised
 * values. PostCorrect must then be called with the digital pins to finish the multiplier and
 * dynode values. The averagers live in the instance, so the readings depend on earlier frames read
 * by the same object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Frames
{
	/// <summary>
	/// Exposes one property per readback. All are set only by Read and PostCorrect.
	/// </summary>
	public class DiagnosticReadableVoltages
	{

		//--------------------------------------------------
		// Rod
		//--------------------------------------------------

		public double RodARb { get; private set; }
		public double RodBRb { get; private set; }
		public double BenderRb { get; private set; }
		public double RfModRb { get; private set; }
		public double RfDetRb { get; private set; }
		public double MassSetRb { get; private set; }

		//-------------------------------------------------
		// Source
		//--------------------------------------------------

		public double ElecLensRb { get; private set; }
		public double Lens1Rb { get; private set; }
		public double Lens2GateRb { get; private set; }
		public double Lens3Rb { get; private set; }
		public double PrefOffsRb { get; private set; }
		public double EeRb { get; private set; }
		public double ECurr { get; private set; }

		//--------------------------------------------------
		// Detector
		//--------------------------------------------------

		public double MultVFb { get; private set; }
		public double MultCFb { get; private set; }
		public double DynodeCRb { get; private set; }
		public double DynodeVRb { get; private set; }
		public double IgOutFb { get; private set; }
		public double CgOutFb { get; private set; }
		public double CiFlowFb { get; private set; }

		//--------------------------------------------------
		// Power Supply
		//--------------------------------------------------

		public double PsP15VRb { get; private set; }
		public double PsN15VRb { get; private set; }
		public double PsP5VRb { get; private set; }
		public double PsP24VRb { get; private set; }
		public double PsP150VRb { get; private set; }
		public double PsN150VRb { get; private set; }
		public double PsP28CurRb { get; private set; }
		public double PsP28VRb { get; private set; }
		public double PsP36VRb { get; private set; }
		public double PsN24VRb { get; private set; }
		public double PsP19VRb { get; private set; }
		public double PsN19VRb { get; private set; }
		public double PsN550VRb { get; private set; }
		public double PsP550VRb { get; private set; }

		//--------------------------------------------------
		// MCB
		//--------------------------------------------------

		public double VCc { get; private set; }
		public double VOtp { get; private set; }
		public double VFlash { get; private set; }
		public double VCore { get; private set; }
		public double FilDuty { get; private set; }
		public double CpuLoad { get; private set; }

		//--------------------------------------------------

		internal void Read(BinaryReader reader, FrameContext context)
		{
			// One eight-element buffer is reused for all six groups. Each ReadAndCorrect
			// overwrites it before the properties of that group are taken.
			var reference = new double[8];
			Read(ref reference, reader);
			// Ground comes from element 6 of group 1 before any correction. Its running average is
			// later subtracted from every element of every group.
			_ground.Add(reference[6]);
			double reference23;
			// The assignment inside the argument captures the ground average once, so all six
			// groups subtract the same value within this read.
			Correct(ref reference, _references[0], reference23 = _ground.Average);
			// Old electronics use a gain of about 60.39 for all three rod channels. Newer
			// electronics use 101 for the rods and about 228.27 for the bender.
			if (Msd.IsElectronicsOld)
			{
				RodARb = reference[0] * 60.39393939393939;
				RodBRb = reference[1] * 60.39393939393939;
				BenderRb = reference[2] * 60.39393939393939;
			}
			else
			{
				RodARb = reference[0] * 101.0;
				RodBRb = reference[1] * 101.0;
				BenderRb = reference[2] * 228.27272727272728;
			}
			RfModRb = reference[3];
			RfDetRb = reference[4];
			MassSetRb = reference[5];
			ReadAndCorrect(ref reference, reader, _references[1], reference23);
			// The lens gain comes from OnHardVersion with four candidates. Where it yields NaN,
			// all five lens readings become NaN.
			var gain_v = context.Identify.OnHardVersion(15.5, double.NaN, double.NaN, 13);
			ElecLensRb = reference[0] * gain_v;
			Lens1Rb = reference[1] * gain_v;
			Lens2GateRb = reference[2] * gain_v;
			Lens3Rb = reference[3] * gain_v;
			PrefOffsRb = reference[4] * gain_v;
			EeRb = reference[5] * context.Identify.OnHardVersion(30, 15.5, double.NaN, double.NaN) + 1.5;
			// Element 6 is negated, divided by 3.1 and by 2.15, and multiplied by 1000. For
			// example, -0.0667 gives about 10.0. A negative result is clamped to 0 just below.
			ECurr = (-reference[6] / 3.1 / 2.15) * 1000.0;
			if (ECurr < 0)
			{
				ECurr = 0;
			}
			ReadAndCorrect(ref reference, reader, _references[2], reference23);
			MultVFb = reference[0];
			MultCFb = reference[1];
			DynodeCRb = reference[2];
			DynodeVRb = reference[3];
			// Exponential conversion: input 0 gives 1000000 / 6.2 ≈ 161290, and each rise of
			// 0.4367 in the input divides the result by e.
			IgOutFb = 1.0 / Math.Exp(reference[4] / 0.4367) / 6.2 * 1000000.0;
			// Maps the element 5 voltage through the forevacuum breakpoint table defined below.
			CgOutFb = VoltageToForevacuum.Time2Value(reference[5]);
			CiFlowFb = reference[6];
			ReadAndCorrect(ref reference, reader, _references[3], reference23);
			PsP15VRb = reference[0] * 3.0606060606060606;
			PsN15VRb = reference[1] * 3.0606060606060606;
			PsP5VRb = reference[2];
			PsP24VRb = reference[3] * 4.162790697674419;
			PsP150VRb = reference[4] * 18.4;
			PsN150VRb = reference[5] * 18.4;
			// The combined factor is 20 * 5.22 * 0.01 = 1.044 per volt.
			PsP28CurRb = reference[6] * 20.0 * 5.22 * 0.01;
			ReadAndCorrect(ref reference, reader, _references[4], reference23);
			// Old electronics share one 5.1176 divider gain for these three readings. Newer ones
			// use separate gains and pass the 36 V readback through unscaled.
			if (Msd.IsElectronicsOld)
			{
				PsP28VRb = reference[0] * 5.11764705882353;
				PsP36VRb = reference[1] * 5.11764705882353;
				PsN24VRb = reference[2] * 5.11764705882353;
			}
			else
			{
				PsP28VRb = reference[0] * 6.882352941176471;
				PsP36VRb = reference[1];
				PsN24VRb = reference[2] * 60.3;
			}
			PsP19VRb = reference[3] * 5.11764705882353;
			PsN19VRb = reference[4] * 5.11764705882353;
			if (Msd.IsElectronicsOld)
			{
				PsN550VRb = reference[5] * 60.39393939393939;
				PsP550VRb = reference[6] * 60.39393939393939;
			}
			else
			{
				PsN550VRb = reference[5] * 101.0;
				PsP550VRb = reference[6] * 101.0;
			}
			ReadAndCorrect(ref reference, reader, _references[5], reference23);
			VCc = reference[0] * 1.0;
			VOtp = reference[1] * 1.0;
			VFlash = reference[2] * 1.0;
			VCore = reference[3] * 1.0;
			FilDuty = reference[4] * 1.0;
			// Gives the share by which element 5 falls below VCc, in percent. For example, VCc 3.3
			// and element 5 at 2.64 give (1 - 0.8) * 100 = 20.
			CpuLoad = (1.0 - reference[5] / VCc) * 100.0;
			// Skips two trailing words so the reader ends on the temperature block. The voltage
			// block is therefore 6 * 16 + 4 = 100 bytes.
			reader.ReadInt16(); reader.ReadInt16();
		}

		/// <summary>
		/// Must run after Read, once the digital pins are known. A present CI supply switches the
		/// multiplier current, multiplier voltage and dynode gains. HasPN10kV overrides the voltage
		/// and dynode gains, but the current gain still follows the CI pin.
		/// </summary>
		internal void PostCorrect(DigitalState pins, FrameContext context)
		{
			var isCI = pins.HasFlag(DigitalState.CiPsPresent);
			MultCFb = MultCFb * (isCI ? 1d : 400d);
			if (context.HasPN10kV)
			{
				// The gain is -MaxMultiplierVoltage / 10. For example, a maximum of 3000 gives
				// -300 per volt of readback.
				MultVFb *= (-context.Configuration.MaxMultiplierVoltage) / 10.0;
				DynodeCRb *= 50.0;
				DynodeVRb *= -1037.7358490566037;
			}
			else
			{
				MultVFb = MultVFb * (isCI ? 323.0 : -context.Configuration.MaxMultiplierVoltage / 10.0);
				DynodeCRb = DynodeCRb * (isCI ? 1.0 : 100.0);
				DynodeVRb = DynodeVRb * (isCI ? 3063.3397312859884 : -1019.2307692307692);
			}
		}

		/// <summary>
		/// Shared ground average, fed only by element 6 of group 1 on each Read.
		/// </summary>
		private readonly Averager _ground = new Averager(10);
		/// <summary>
		/// One reference averager per group, indexed in the order the groups are read. Each is fed
		/// only by element 7 of its own group.
		/// </summary>
		private readonly Averager[] _references = new[]
		{
			new Averager(10), new Averager(10), new Averager(10), new Averager(10), new Averager(10), new Averager(10)
		};

		/// <summary>
		/// Fills all eight elements from signed words at 10 / 32768 volts per count. Raw 32767
		/// gives about 9.9997 and raw -32768 gives -10.
		/// </summary>
		private static void Read(ref double[] doubles, BinaryReader reader)
		{
			for (var i = 0; i < doubles.Length; i++)
			{
				doubles[i] = reader.ReadInt16() * 0.00030517578125;
			}
		}

		/// <summary>
		/// The scale factor is 2.5 divided by the running average of element 7, and the ground is
		/// subtracted afterwards. For example, a reference average of 2.0 gives a factor of 1.25,
		/// so 0.8 becomes 1.0 minus the ground.
		/// </summary>
		private static void Correct(ref double[] doubles, Averager reference, double ground)
		{
			reference.Add(doubles[7]);
			var coeff = 2.5 / reference.Average;
			for (var i = 0; i < doubles.Length; i++)
			{
				doubles[i] = doubles[i] * coeff - ground;
			}
		}

		private static void ReadAndCorrect(ref double[] doubles, BinaryReader reader, Averager reference, double ground)
		{
			Read(ref doubles, reader);
			Correct(ref doubles, reference, ground);
		}

		/// <summary>
		/// Breakpoints used to turn the corrected element 5 of group 3 into CgOutFb. Keys rise from
		/// 0.321 to 4.935, and Extrapolation.Line is passed for inputs outside that span.
		/// </summary>
		private static readonly LinearChange VoltageToForevacuum = new LinearChange(new[]
		{
			new KeyValuePair<double, double>(0.321, 0.0),
			new KeyValuePair<double, double>(0.328, 10.0),
			new KeyValuePair<double, double>(0.467, 20.0),
			new KeyValuePair<double, double>(0.630, 50.0),
			new KeyValuePair<double, double>(0.830, 100.0),
			new KeyValuePair<double, double>(1.105, 200.0),
			new KeyValuePair<double, double>(1.637, 500.0),
			new KeyValuePair<double, double>(2.182, 1000.0),
			new KeyValuePair<double, double>(3.649, 5000.0),
			new KeyValuePair<double, double>(4.185, 10000.0),
			new KeyValuePair<double, double>(4.835, 50000.0),
			new KeyValuePair<double, double>(4.935, 100000.0)
		}, Extrapolation.Line);

		#region Overrides of Object

		/// <summary>
		/// Lists every readback in the same group order that Read fills them.
		/// </summary>
		public override string ToString()
		{
			var sb = new System.Text.StringBuilder();
			// Voltages
			sb.Append("RodARb    = ").Append(RodARb).AppendLine();
			sb.Append("RodBRb    = ").Append(RodBRb).AppendLine();
			sb.Append("BenderRb  = ").Append(BenderRb).AppendLine();
			sb.Append("RfModRb   = ").Append(RfModRb).AppendLine();
			sb.Append("RfDetRb   = ").Append(RfDetRb).AppendLine();
			sb.Append("MassSetRb = ").Append(MassSetRb).AppendLine();
			sb.Append("ElecLensRb  = ").Append(ElecLensRb).AppendLine();
			sb.Append("Lens1Rb     = ").Append(Lens1Rb).AppendLine();
			sb.Append("Lens2GateRb = ").Append(Lens2GateRb).AppendLine();
			sb.Append("Lens3Rb     = ").Append(Lens3Rb).AppendLine();
			sb.Append("PrefOffsRb  = ").Append(PrefOffsRb).AppendLine();
			sb.Append("EeRb        = ").Append(EeRb).AppendLine();
			sb.Append("ECurr       = ").Append(ECurr).AppendLine();
			sb.Append("MultVFb   = ").Append(MultVFb).AppendLine();
			sb.Append("MultCFb   = ").Append(MultCFb).AppendLine();
			sb.Append("DynodeCRb = ").Append(DynodeCRb).AppendLine();
			sb.Append("DynodeVRb = ").Append(DynodeVRb).AppendLine();
			sb.Append("IgOutFb   = ").Append(IgOutFb).AppendLine();
			sb.Append("CgOutFb   = ").Append(CgOutFb).AppendLine();
			sb.Append("CiFlowFb  = ").Append(CiFlowFb).AppendLine();
			sb.Append("PsP15VRb   = ").Append(PsP15VRb).AppendLine();
			sb.Append("PsN15VRb   = ").Append(PsN15VRb).AppendLine();
			sb.Append("PsP5VRb    = ").Append(PsP5VRb).AppendLine();
			sb.Append("PsP24VRb   = ").Append(PsP24VRb).AppendLine();
			sb.Append("PsP150VRb  = ").Append(PsP150VRb).AppendLine();
			sb.Append("PsN150VRb  = ").Append(PsN150VRb).AppendLine();
			sb.Append("PsP28CurRb = ").Append(PsP28CurRb).AppendLine();
			sb.Append("PsP28VRb  = ").Append(PsP28VRb).AppendLine();
			sb.Append("PsP36VRb  = ").Append(PsP36VRb).AppendLine();
			sb.Append("PsN24VRb  = ").Append(PsN24VRb).AppendLine();
			sb.Append("PsP19VRb  = ").Append(PsP19VRb).AppendLine();
			sb.Append("PsN19VRb  = ").Append(PsN19VRb).AppendLine();
			sb.Append("PsN550VRb = ").Append(PsN550VRb).AppendLine();
			sb.Append("PsP550VRb = ").Append(PsP550VRb).AppendLine();
			sb.Append("VCc     = ").Append(VCc).AppendLine();
			sb.Append("VOtp    = ").Append(VOtp).AppendLine();
			sb.Append("VFlash  = ").Append(VFlash).AppendLine();
			sb.Append("VCore   = ").Append(VCore).AppendLine();
			sb.Append("FilDuty = ").Append(FilDuty).AppendLine();
			sb.Append("CpuLoad = ").Append(CpuLoad).AppendLine();
			return sb.ToString();
		}

		#endregion
	}

}
