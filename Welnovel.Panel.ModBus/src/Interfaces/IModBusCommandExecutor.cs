/*
 * Declares the operations that Modbus commands can trigger: session connect and disconnect, window
 * control, per-channel analysis and method runs, scheduler plan control and instrument actions.
 * Each returns whether the request succeeded, and GetScheduler exposes the scheduler itself.
 */
using Welnovel.Panel.Analysing;

namespace Welnovel.Panel.ModBus.Interfaces
{
	public interface IModBusCommandExecutor
	{
		bool Connect(string sessionId);

		bool Disconnect();

		bool Close();

		bool Show();

		bool Restart();

		bool StartAnalysis(int channel);

		bool StopAnalysis(int channel);

        bool RunConfig();

        bool RunMethod(int channel);

		bool SetMode(string modeFile, int channel);

		bool StartPlan(string fileName);

		bool StopPlan();

		bool PausePlan();

		bool RepeatCurrentTask(int startChannel);

		bool SkipCurrentTask(int startChannel);

        bool Reboot();

        bool ShutDown();

        bool RunAnalytic();

	    bool Cooling();

	    bool Ignition();

	    IScheduler GetScheduler();
    }
}
