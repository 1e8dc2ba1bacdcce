/*
 * Declares the description of one sample: its purpose, name, sampling place and date, project,
 * method and instrument method, channels, volume, dilution, calibration level and free-form tag.
 * MethodHelper resolves the method file from Project plus InstrumentMethod or GetMethodName.
 */
using System;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Analysing
{
	public interface IAnalysisSampleInfo
	{
		AnalysisChromatogramPurpose Purpose { get; set; }
		string SampleName { get; set; }
		string SamplingPlace { get; set; }
		DateTime SamplingDate { get; set; }
		string Project { get; set; }
		string Method { get; set; }
		string GetMethodName();
		string InstrumentMethod { get; set; }
		string Channels { get; set; }
		double Volume { get; set; }
		double AnalysisTime { get; }
		string Comments { get; set; }
		string Analyst { get; set; }
		double Dilution { get; set; }
		int CalibrationLevel { get; set; }
		object Tag { get; set; }
		bool IsLastDateMethod { get; set; }
		string CurrentChromatogram { get; set; }
	}
}
