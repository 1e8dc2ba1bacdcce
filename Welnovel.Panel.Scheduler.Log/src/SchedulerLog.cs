/*
 * Stands for one log file: its path and name, and the plan read from it, loaded on first access
 * and then cached. CopyTo updates another log's plan in place, so objects already bound to that
 * plan stay valid.
 */
using System.IO;
using Welnovel.Panel.Scheduler.Log.Helpers;

namespace Welnovel.Panel.Scheduler.Log
{
	public class SchedulerLog : NotifyPropertyChanged
	{
		private readonly string _path;
		private Plan _plan;
		private SchedulerLogPlace _logPlace;

		public SchedulerLog(string path)
		{
			_path = path;
		}

		public string Path
		{
			get { return _path; }
		}

		public string Name
		{
			get
			{
				return !string.IsNullOrEmpty(Path)
				       	? System.IO.Path.GetFileNameWithoutExtension(Path)
				       	: null;
			}
		}

		public Plan Plan
		{
			// A null result, for a file that does not exist, is not cached, so the next access
			// tries the file again.
			get { return _plan ?? (_plan = Plan.Load(Path)); }
		}

		public SchedulerLogPlace LogPlace
		{
			get { return _logPlace; }
			internal set { SetProperty(ref _logPlace, value); }
		}

		public void CopyTo(SchedulerLog target)
		{
			if (Plan == null || target.Plan == null)
				return;

			// Matches the sequence counts, adding empty sequences or removing from the front, then
			// copies by index. Example: source 2, target 4, so the target's first two are removed
			// and the two that remain receive the source data.
			while (target.Plan.Sequences.Count < Plan.Sequences.Count)
				target.Plan.Sequences.Add(new Sequence());

			while (target.Plan.Sequences.Count > Plan.Sequences.Count)
				target.Plan.Sequences.RemoveAt(0);

			for (int i = 0; i < Plan.Sequences.Count; i++)
				Plan.Sequences[i].CopyTo(target.Plan.Sequences[i]);
		}
	}
}
