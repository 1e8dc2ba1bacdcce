/*
 * Hosts the panel's WCF TCP service on a given port and publishes that port number in a named
 * shared-memory block, "Global\" followed by the session id, where other processes can read it.
 * The server is created first, and publishing then runs on a separate thread named PortPublisher
 * that keeps trying until the mapping exists or Dispose clears the alive flag. Dispose closes the
 * server and releases the view and the mapping.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.IPC;
using Welnovel.Wcf;
using System.IO.MemoryMappedFiles;

namespace Welnovel.Panel.Analysing.Helpers
{
	internal class SmartTcpWcfServer : IDisposable
	{		
		private readonly WcfServerTcp<IPanel, AnalysisProcessor> _wcfServer;
		/// <summary>
		/// Cleared by Dispose to stop the publishing loop, which reads it from the publisher
		/// thread.
		/// </summary>
		private bool _isAlive;
		private MemoryMappedFile _portFile;
		private MemoryMappedViewAccessor _portFileAccesor;

		public SmartTcpWcfServer(AnalysisProcessor implementer, int port, string sessionId)
		{
			_wcfServer = new WcfServerTcp<IPanel, AnalysisProcessor>(implementer, sessionId, port);
			PublishPort(port, sessionId);

		}

		public void Dispose()
		{
			_wcfServer.Close();
			_isAlive = false;
			if (_portFileAccesor != null)
				_portFileAccesor.Dispose();
			if (_portFile != null)
				_portFile.Dispose();
		}

		private void PublishPort(int port, string sessionId)
		{
			_isAlive = true;
			PanelThreadHelper.StartThread(delegate
			{
				try
				{
					var done = false;
					// Retries until the mapping is created or the server is disposed;
					// InvalidOperationException causes another attempt immediately, any other
					// exception is logged and ends the thread.
					while (!done && _isAlive)
					{
						try
						{
							var mmf = new MemoryMappedFileSecurity();
							// Добавляем правила доступа: пользователям локального WorldSid аккаунта разрешаем только чтение,
							// FullControl оставляем текущему пользователю процесса
							mmf.AddAccessRule(new AccessRule<MemoryMappedFileRights>
								(
								new SecurityIdentifier(WellKnownSidType.WorldSid, null),
									MemoryMappedFileRights.Read,
									AccessControlType.Allow
								));
							using (var identity = WindowsIdentity.GetCurrent())
							{
								mmf.AddAccessRule(new AccessRule<MemoryMappedFileRights>
									(
									identity.User,
										MemoryMappedFileRights.FullControl,
										AccessControlType.Allow
									));
							}
							// The block is 100 bytes, and CreateOrOpen reuses an existing block of
							// the same name.
							_portFile = MemoryMappedFile.CreateOrOpen(
								"Global\\" + sessionId,
								100,
								MemoryMappedFileAccess.ReadWrite,
								MemoryMappedFileOptions.None,
								mmf,
								HandleInheritability.Inheritable);
							_portFileAccesor = _portFile.CreateViewAccessor();
							// The port fills the first four bytes in the machine's byte order as
							// BitConverter gives it; port 8080 on a little-endian machine writes
							// 90 1F 00 00.
							_portFileAccesor.WriteArray(0, BitConverter.GetBytes(port), 0, 4);
							EventsLogger.Info(this, "Опубликован порт для TCP подключения SessionId={0} PORT={1}", sessionId, port);
							done = true;
						}
						catch (InvalidOperationException)
						{
						}
					}
				}
				catch (Exception ex)
				{
					EventsLogger.Error(this, ex, "Не удалось опубликовать порт для TCP подключения SessionId={0} PORT={1}",
						sessionId, port);
				}
			}, "PortPublisher");
		}
	}
}
