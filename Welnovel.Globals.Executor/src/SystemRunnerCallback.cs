using Welnovel.Globals.Executor.SystemRunerReference;

namespace Welnovel.Globals.Executor
{
	/// <summary>
	/// Required because the service contract declares a callback; the service can call Do, which
	/// does nothing here.
	/// </summary>
	internal class SystemRunnerCallback : ISystemRunnerCallback
	{
		public void Do()
		{
		}
	}
}
