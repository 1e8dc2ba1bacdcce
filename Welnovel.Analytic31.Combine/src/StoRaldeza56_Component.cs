/*
 * Holds one component's data from a chromatogram channel: the name, chromatogram number, channel,
 * channel flag and starting concentration are fixed by the constructor, and every other value is
 * filled in later through setters.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
	#region using

	using Welnovel.Chromatogram.Model;

	#endregion

	public class StoRaldeza56_Component
	{
		#region Constructor and Destructor

		public StoRaldeza56_Component(string name, int chromNumber, string channel, bool isFromHCompositionChannel,
									  double conc)
		{
			Name = name;
			ChromatogramNumber = chromNumber;
			ChannelName = channel;
			IsFromHydrocarbonCompositionChannel = isFromHCompositionChannel;
			Conc = conc;

			// NaN marks a repeatability limit or acceptability not yet computed;
			// IsValidRepeatabilityLimit becomes true only once RepeatabilityLimit holds a number.
			RepeatabilityLimit = double.NaN;
			Acceptability = double.NaN;

			// The DeltaValue properties start as new objects and their range texts as empty
			// strings, so all are non-null from construction.
			ConcMolar2 = new DeltaValue();
			ConcMass2 = new DeltaValue();
			CorrectedConcMass2 = new DeltaValue();
			RangeInfoConcMolar2 = "";
			RangeInfoConcMass2 = "";
			RangeInfoCorrectedConcMass2 = "";
            
        }

		#endregion

		public string Name { get; }

		public string RefName { get; set; }

		public string ChannelName { get; }

		public int ChromatogramNumber { get; }

		public bool IsFromHydrocarbonCompositionChannel { get; }

		public bool IsNotEnoughCalibrationData { get; set; }

		/// <summary>
		/// Conc is the only concentration fixed at construction; Conc2, ConcMolar, ConcMass and
		/// their DeltaValue forms are assigned afterwards.
		/// </summary>
		public double Conc { get; }

		public double Conc2 { get; set; }

		public double ConcMolar { get; set; }

		public DeltaValue ConcMolar2 { get; set; }

		public double ConcMass { get; set; }

		public double CorrectedConcMass { get; set; }

		public DeltaValue ConcMass2 { get; set; }

		public DeltaValue CorrectedConcMass2 { get; set; }

		public double Mass { get; set; }

		public double MolarMass { get; set; }

		public double MolarMass2 { get; set; }

		public double RefMolarMass { get; set; }

		public double Acceptability { get; set; }

		public string RangeInfoConcMolar2 { get; set; }

		public string RangeInfoConcMass2 { get; set; }

		public double RepeatabilityLimit { get; set; }

		public string RangeInfoCorrectedConcMass2 { get; set; }

		public bool IsValidRepeatabilityLimit
		{
			get { return !double.IsNaN(RepeatabilityLimit); }
		}

		public double SulfurFraction { get; set; }

		public double SulfurMass { get; set; }

		public SortCTFData CTFData { get; set; }
	}
}
