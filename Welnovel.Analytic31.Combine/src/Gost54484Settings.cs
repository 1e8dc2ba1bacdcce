/*
 * Holds the options of a calculation run: unit choices, flags that switch steps on, pressure and
 * temperature deltas each paired with a flag for taking them from the source, and rounding
 * lengths. The constructor sets only Extras; every other property keeps its default until
 * assigned.
 */
using Welnovel.Chromatogram.Model;
namespace Welnovel.Analytic31.Combine.Calculations
{
	public class Gost54484Settings
	{
		public ConcUnit ConcUnit { get; set; }
		public bool ConcentrationUnitsInPercent { get; set; }
		public Gost54484UncertaintlyMolars UncertaintlyCalc { get; set; }
		public bool ToCalcUncertByCommon { get; set; }
		public bool ToDetectLimit { get; set; }
		public bool ToCalcSignalNoise { get; set; }
		public bool ToCorrectCalibrationFunc { get; set; }
		public bool ToSaveForControlCards { get; set; }
		public bool ToCheckConcentrationCalcResult { get; set; }
		public bool ToRoundByGost { get; set; }
		public bool NormalizeMethanol { get; set; }
		public double GradPressureDelta { get; set; }
		public bool GetGradPressureDeltaFromSource { get; set; }
		public double GradTemperatureDelta { get; set; }
		public bool GetGradTemperatureDeltaFromSource { get; set; }
		public double AnPressureDelta { get; set; }
		public bool GetAnPressureDeltaFromSource { get; set; }
		public double AnTemperatureDelta { get; set; }
		public bool GetAnTemperatureDeltaFromSource { get; set; }
		public int RoundDetectLimit { get; set; }
		public int RoundSignalNoise { get; set; }
		public int RoundPeaksResolution { get; set; }
		public int RoundGradCoeff { get; set; }
		public int RoundRelativeRangeGradCoeffs { get; set; }
		public int RoundConcsIndividMeasures { get; set; }
		public int RoundRelativeGsoDeviation { get; set; }
		public int RoundRelativeUncertaintyofAverageConc { get; set; }
		public string RoundAverageConcAndAbsoluteUnc { get; set; }
		public string Round { get; set; }
		public Extras Extras { get; set; }
		/// <summary>
		/// Describes the extra that stores the rounding rules, with an empty default value, and
		/// serves as the lookup key into Extras.
		/// </summary>
		readonly protected Extra RoundRulesExtra = new Extra { Key = "RoundRules", Name = Properties.Resources.CommonRoundRules, Value = "" };

		public RoundRules RoundRules
		{
			// Parsed again from Extras on every read, so Extras must be set, and later changes to
			// it show up here.
			get { return RoundRules.FromExtra(Extras[RoundRulesExtra]); }
		}

		public Gost54484Settings(Extras extras)
		{
			Extras = extras;
		}
	}
}
