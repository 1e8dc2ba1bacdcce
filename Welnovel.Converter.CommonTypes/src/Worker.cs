/*
 * Runs the Work handlers once on a background thread started through ThreadHelper, then raises
 * WorkCompleted on that same thread. Finished starts signaled, is reset by Start and is set when
 * the work returns. Cancel only sets a flag that Work handlers receive by reference.
 */
using System;
using System.Threading;
using Welnovel.Converter.CommonTypes.Helpers;

namespace Welnovel.Converter.CommonTypes
{
	public class Worker : IDisposable
	{
		public ManualResetEvent Finished = new ManualResetEvent(true);

		private Thread _thread;

		/// <summary>
		/// Passed by ref to the Work handlers, so a handler that polls it sees a later Cancel.
		/// </summary>
		private bool _isCancelled;

		public event WorkerWork Work;

		public void Start()
		{
			// Reset happens before the thread starts, so a wait issued just after Start blocks
			// until the work has run.
			Finished.Reset();
			_thread = ThreadHelper.StartThread
				(() =>
					{
						OnWork(ref _isCancelled); 
						// Finished is set before WorkCompleted is raised, so a thread waiting on
						// it can resume while completion handlers still run.
						Finished.Set();
						OnWorkCompleted(new EventArgs());
					}, 
					GetType().Name); 
		}

		public void OnWork(ref bool iscancelled)
		{
			WorkerWork work = Work;
			if (work != null) work(this, ref iscancelled);
		}

		public event EventHandler WorkCompleted;

		protected void OnWorkCompleted(EventArgs e)
		{
			EventHandler handler = WorkCompleted;
			if (handler != null) handler(this, e);
		}

		public void Cancel()
		{
			_isCancelled = true;
		}

		public void Dispose()
		{
			_thread.Abort();
		}
	}
}
