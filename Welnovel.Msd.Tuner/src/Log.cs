/*
 * Supplies one lazily created tuner log writer and, at process exit, sweeps old logs of its source
 * only if that writer was ever created.
 */
using System;
using Welnovel.Logger;
using Welnovel.Msd.Communication;

namespace Welnovel.Msd.Tuner {
	internal static class Log {
		const string Source = "MSD Tuner";
		static readonly Lazy<ILogWriter> LazyLog;
		public static ILogWriter Instance { get {return LazyLog.Value;} }
		static Log() {
			LazyLog=new Lazy<ILogWriter>(() => LogManager.GetLogWriter(Source,Msd.Communication.Log.Suffix));
			// The factory above runs only on first Instance access, so it reads this fresh
			// per-process suffix.
			Communication.Log.Suffix=Guid.NewGuid().ToString("N");
			AppDomain.CurrentDomain.ProcessExit+=(sender,args) => {
			                                   	if(LazyLog.IsValueCreated) LogManager.Sweep(Source, false, Msd.Communication.Log.DaysToKeep);
			                                   };
		}
	}
}
