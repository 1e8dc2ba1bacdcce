/*
 * Keeps the services named as value names under HKLM Software\Welnovel\Services running. Start
 * queues one thread-pool loop; each pass, about a second apart, records the process id of every
 * running listed service and starts every stopped one. Stop clears the flag, so the loop ends
 * after its current pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.ServicesGuardian.Properties;

namespace Welnovel.ServicesGuardian
{
	internal static class ServicesWatcher
	{
		#region CONST

		/// <summary>
		/// Info level 0 makes QueryServiceStatusEx fill a SERVICE_STATUS_PROCESS record, which
		/// ServiceStatusProcess mirrors.
		/// </summary>
		private const int ScStatusProcessInfo = 0;

		#endregion CONST

		#region FIELDS

		/// <summary>
		/// Last known process id per service; 0 marks a stop already handled, so the grace wait
		/// happens once per stop.
		/// </summary>
		private static readonly Dictionary<string, int> ProcessIds = new Dictionary<string, int>();

		#endregion FIELDS

		#region PROPERTIES

		private static bool _isRunning;

		#endregion PROPERTIES

		#region FUNCTIONS

		[DllImport("advapi32")]
		private static extern bool QueryServiceStatusEx(IntPtr hService, int infoLevel, ref ServiceStatusProcess lpBuffer, int cbBufSize, out int pcbBytesNeeded);

		/// <summary>
		/// Функция запускает наблюдателя
		/// </summary>
		public static void Start()
		{
			if (_isRunning)
				return;
			_isRunning = true;
			ThreadPool.QueueUserWorkItem(Watch);
		}

		private static void Watch(object state)
		{
			while (_isRunning)
			{
				try
				{
					foreach (var service in RegistryHelper.GetInstalledServices())
					{
						try
						{
							// Match is case-insensitive; a listed name with no installed service
							// gives null and is skipped.
							var controller = ServiceController.GetServices().FirstOrDefault(sc => string.Equals(sc.ServiceName, service, StringComparison.InvariantCultureIgnoreCase));

							using(controller)
							{
								if (controller != null)
								{
									ServiceStatusProcess serviceStatusProcess = new ServiceStatusProcess();
									int pcbBytesNeeded;
									if (controller.Status == ServiceControllerStatus.Running && QueryServiceStatusEx(controller.ServiceHandle.DangerousGetHandle(), ScStatusProcessInfo, ref serviceStatusProcess, Marshal.SizeOf(serviceStatusProcess), out pcbBytesNeeded))
										ProcessIds[service] = serviceStatusProcess.dwProcessId;

									if (controller.Status == ServiceControllerStatus.Stopped)
									{
										int prevProcId;
										// Example: pid 1234 was recorded, then the service is seen
										// stopped; the loop waits five seconds, zeroes the entry
										// and starts it. If that start throws, the next pass finds
										// 0 and starts it without waiting.
										if (ProcessIds.TryGetValue(service, out prevProcId))
											if (prevProcId != 0)
											{
												Thread.Sleep(5000); // Подождем, может что-нибудь поменяется.
												ProcessIds[service] = 0;
											}

										EventsLogger.Info("ServicesWatcher", "Пытаюсь запустить службу \"{0}\"", service);
										// Start only requests the start and returns, so the pid
										// read below can still be 0.
										controller.Start();
										EventsLogger.Info("ServicesWatcher", "Служба \"{0}\" запущена", service);

										if (QueryServiceStatusEx(controller.ServiceHandle.DangerousGetHandle(), ScStatusProcessInfo, ref serviceStatusProcess, Marshal.SizeOf(serviceStatusProcess), out pcbBytesNeeded))
											ProcessIds[service] = serviceStatusProcess.dwProcessId;
									}
								}
							}
						}
						catch (Exception ex)
						{
							// A failure for one service is logged and the loop moves on to the
							// next.
							EventsLogger.Error("ServicesWatcher", ex, "{76E9AD25-0F17-4017-8B73-5EEE046DB03F}");
						}
					}
				}
				catch (Exception ex)
				{
					// Catches a failing registry read so the loop keeps running.
					EventsLogger.Error("ServicesWatcher", ex, "{6898498C-5609-4B2B-8939-2CFD7E840374}");
				}

				Thread.Sleep(1000);
			}
		}

		/// <summary>
		/// Функция останавливает наблюдателя.
		/// </summary>
		public static void Stop()
		{
			_isRunning = false;
		}

		/// <summary>
		/// Sequential layout of nine 32-bit fields matches the native record; Marshal.SizeOf of it
		/// is passed as the buffer size.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct ServiceStatusProcess
		{
			private readonly int dwServiceType;
			private readonly int dwCurrentState;
			private readonly int dwControlsAccepted;
			private readonly int dwWin32ExitCode;
			private readonly int dwServiceSpecificExitCode;
			private readonly int dwCheckPoint;
			private readonly int dwWaitHint;
			public readonly int dwProcessId;
			private readonly int dwServiceFlags;
		}
		#endregion
	}
}
