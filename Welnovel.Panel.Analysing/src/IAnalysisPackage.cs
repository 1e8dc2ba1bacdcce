/*
 * Declares a package object exposing a settable sample info.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Panel.Analysing
{
	public interface IAnalysisPackage
	{
		IAnalysisSampleInfo SampleInfo { get; set; }
	}
}
