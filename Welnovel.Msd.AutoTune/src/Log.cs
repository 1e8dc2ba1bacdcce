/*
 * Lazily creates one shared log writer for the "MSD AutoTune" source; at process exit, and only if
 * that writer was ever created, LogManager.Sweep runs for the source with
 * Communication.Log.DaysToKeep.
 */
using Welnovel.Logger;

namespace Welnovel.Msd.AutoTune
{
	internal static class Log
	{
		const string Source = "MSD AutoTune";

		private static readonly System.Lazy<ILogWriter> LazyLog =
			new System.Lazy<ILogWriter>(() => LogManager.GetLogWriter(
			Source, Communication.Log.Suffix));

		public static ILogWriter Instance { get { return LazyLog.Value; } }

		static Log()
		{
			System.AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
			{
				if (LazyLog.IsValueCreated)
					LogManager.Sweep(Source, false, Communication.Log.DaysToKeep);
			};
		}
	}
}
