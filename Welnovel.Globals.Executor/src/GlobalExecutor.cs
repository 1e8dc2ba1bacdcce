using Welnovel.Wcf;

namespace Welnovel.Globals.Executor
{
	public class GlobalExecutor
	{
		#region filds

		private readonly WcfClient<SystemRunerReference.ISystemRunner, SystemRunerReference.ISystemRunnerCallback, SystemRunnerCallback> _client;
		private static GlobalExecutor _instance;

		#endregion

		#region constructors

		private GlobalExecutor()
		{
			_client = new WcfClient<SystemRunerReference.ISystemRunner, SystemRunerReference.ISystemRunnerCallback, SystemRunnerCallback>(new SystemRunnerCallback(), "SystemRunner");
			_client.SyncOpen();
		}

		#endregion

		#region properties
		public static GlobalExecutor Instance
		{
			// Lazy creation without locking, so concurrent first calls may each build and open a
			// client.
			get { return _instance ?? ( _instance = new GlobalExecutor() ); }
		}

		#endregion
		
		#region methods

		private bool CheckConnected()
		{
			// Reopens only when not connected; false means the reconnect failed.
			return _client.IsConnected || _client.SyncOpen();
		}

		public bool Execute(string fileName, string args, int waitForExit)
		{
			if (!CheckConnected())
				return false;

			// True means the request was sent, not that the process ran or exited.
			_client.Service.RunProcess(fileName, args, waitForExit);

			return true;
		}

		public int ExecuteAsync(string fileName, string args)
		{
			// Returns -1 without calling the service when no connection can be made.
			return CheckConnected() ? _client.Service.RunProcessAsync(fileName, args) : -1;
		}

		public bool KillProcess(int processId)
		{
			if (!CheckConnected())
				return false;

			_client.Service.KillProcessById(processId);

			return true;
		}

		public bool KilProcess(string processName)
		{
			if (!CheckConnected())
				return false;

			_client.Service.KillProcessByName(processName);

			return true;
		}

		public bool IsActive
		{
			// Reading this property may itself reconnect.
			get { return CheckConnected(); }
		}

		public bool SetRegistryValue(string key, string valueName, string value)
		{
			if (!CheckConnected())
				return false;

			_client.Service.SetRegistryValue(key, valueName, value);

			return true;
		}

		#endregion
	}
}
