/*
 * Declares the contract of a processor together with two event delegate types, one carrying a text
 * message and one carrying a device and the parameter that was updated. A processor exposes its
 * start channel, lock state, project, scheduler, channel selection priority, channel list,
 * analysis package and instrument, plus a GetIsAnalysis query.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Analysing
{
	//Processor - конкретное приложение, занимающееся анализом одного потокаДанных(в каждый момент времени).
	public interface IAnalysisProcessor
	{
		int StartChannel { get; set; }
		bool IsLocked { get; set; }
		bool IsPermanent { get; }
		string Project { get; set; }
		IScheduler Scheduler { get; set; }
		ChannelsSelectionPriority ChannelsSelectionPriority { get; set; }
		IndexedObservableCollection<string, ChromatographChannel> Channels { get; }
		IAnalysisPackage AnalysisPackage { get; set; }
		bool GetIsAnalysis();
		IInstrument2 Instrument { get; }
	}

	public delegate void MessageEventHandler(object sender, string message);
	public delegate void ParamUpdatedEventHandler(object sender, ChromatographDevice device, Param param);
}
