/*
 * Declares the control surface of a scheduler: starting, stopping and pausing it, loading a file,
 * and querying its status and its progress through analysis counts. Per-processor and
 * per-start-channel calls return the plugin name and icon and the vial and periphery details, and
 * let the current task be repeated or skipped. Processors report their current chromatogram file
 * and finished calculations back through it.
 */
namespace Welnovel.Panel.Analysing
{
	//Schedule - а - конкретная серия Processor - ов.
	public interface IScheduler
	{
		string GetSchedulerFileName(IAnalysisProcessor sender, string project);
		void Start(bool isRestart = false);
		void Stop();
		void Pause();
		ushort GetStatus();
		ushort GetIsCurrentTaskRepeat();
		ushort GetIsSkipNext();
		void SetCurrentChromatogram(IAnalysisProcessor processor, string chromatogramFileName);
		bool GetIsActive();
		string GetPluginName(IAnalysisProcessor processor);
		string GetPluginIcon(IAnalysisProcessor processor);
		int AnalysesCount { get; }
		int CurrentAnalysis { get; }
		bool IsBusy { get; }
		int GetVialSampleNumber(IAnalysisProcessor processor, int startChannel, string vialNumber);
		string GetVialNumber(IAnalysisProcessor processor, int startChannel);
		string GetPeripheryMode(IAnalysisProcessor processor, int startChannel);
		bool RepeatCurrentTask(int startChannel);
		bool SkipCurrentTask(int startChannel);
		bool Load(string fileName);
		string SchedulerFileName { get; }
		object SchedulerSettings { get; }
		void InformCalculationComplete(IAnalysisProcessor processor, string chromatogram);
	}
}
