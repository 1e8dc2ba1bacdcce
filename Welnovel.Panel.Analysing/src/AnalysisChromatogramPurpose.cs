using System.ComponentModel;
using Welnovel.Panel.Analysing.Helpers;

namespace Welnovel.Panel.Analysing
{
	/// <summary>
	/// Shown through ResourceEnumConverter, so UI text comes from resources.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum AnalysisChromatogramPurpose
	{
		Analysis, Calibration, ReferenceMixture, Baseline, Idle,
		/// <summary>A sample with no method: the scheduler prepares no analysis for it.</summary>
		Synthetic
	}
}
