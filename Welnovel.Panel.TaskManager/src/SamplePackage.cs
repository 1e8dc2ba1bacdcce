/*
 * Analysis package that carries only sample information.
 */
using Welnovel.Panel.Analysing;

namespace Welnovel.Panel.TaskManager
{
	public class SamplePackage : IAnalysisPackage
	{
		public IAnalysisSampleInfo SampleInfo { get; set; }
	}
}
