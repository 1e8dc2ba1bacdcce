using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Logger;

namespace Welnovel.ServicesGuardian.Helpers
{
	/// <summary>
	/// Адаптер-обертка для объекта LogWriter
	/// </summary>
	public class GlobalLogWrapper : ILoggerAux
	{
		#region FIELDS

		private readonly string _suffix;

		#endregion

		#region PROPERTIES

		/// <summary>
		/// LogWrapper object
		/// </summary>
		public static GlobalLogWrapper Current { get; private set; }

		private ILogWriter _globalLogger;

		private DateTime _creationTime;

		private readonly string _logFolder;

		private int _storeDays = 30;

		#endregion

		#region CTOR

		/// <summary>
		/// Создает новый объект GlobalLogWrapper на основе объекта типа LogWriter
		/// </summary>
		/// <param name="storeDays"></param>
		/// <param name="suffix"></param>
		public GlobalLogWrapper(int storeDays, string suffix)
		{
			_suffix = suffix;
			StoreDays = storeDays;
			// The log folder is named after the entry executable's file name without its
			// extension.
			_logFolder = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().GetName().CodeBase);
			Initialize();
			// Current always points to the most recently constructed wrapper.
			Current = this;
		}

		#endregion CTOR

		private void Initialize()
		{
			// Disposes the previous writer before replacing it. On the first call the field is
			// null and nothing is disposed.
			var disposableLogger = _globalLogger as IDisposable;
			if (disposableLogger != null)
				disposableLogger.Dispose();
			_globalLogger = LogManager.GetLogWriter(_logFolder, _suffix);
			_creationTime = DateTime.Now;
			// The sweep runs on the thread pool, so logging never waits for it. It reads StoreDays
			// when it runs, and its failures are ignored.
			ThreadPool.QueueUserWorkItem(obj =>
			                             	{
			                             		// Чистим точку логирования периодически при каждом посещении.
			                             		try
			                             		{
			                             			LogManager.Sweep(_logFolder, false, StoreDays);
			                             		}
			                             		catch
			                             		{
			                             			//do nothing
			                             		}
			                             	});
		}

		private int StoreDays
		{
			get { return _storeDays; }
			set { _storeDays = value; }
		}

		/// <summary>
		/// Opens a new file at once so the new retention is used. The old file's start time is
		/// written as the continuation marker.
		/// </summary>
		public void ChangeStoreDays(int storeDays)
		{
			// This is written to the old file, before the switch.
			_globalLogger.Info("Изменены условия хранения логов. Переход на новый файл.");
			StoreDays = storeDays;

			var creationTime = _creationTime;
			Initialize();
			_globalLogger.Info(GetVersionMessage());
			_globalLogger.Info("Продолжение лога от {0}", creationTime);
		}

		#region INTERFACE ILoggerAux

		/// <summary>
		/// Запись в лог сообщения типа Info
		/// </summary>
		/// <param name="message"></param>
		/// <param name="parameters"></param>
		public void Info(string message, params object[] parameters)
		{
			CheckTime();
			_globalLogger.Info(message, parameters);
		}

		/// <summary>
		/// Запись в лог сообщения типа Error
		/// </summary>
		/// <param name="message"></param>
		/// <param name="parameters"></param>
		public void Error(string message, params object[] parameters)
		{
			CheckTime();
			_globalLogger.Error(message, parameters);
		}

		/// <summary>
		/// Запись в лог сообщения типа Warning
		/// </summary>
		/// <param name="message"></param>
		/// <param name="parameters"></param>
		public void Warning(string message, params object[] parameters)
		{
			CheckTime();
			_globalLogger.Warn(message, parameters);
		}

		/// <summary>
		/// Запись в лог сообщения типа Debug
		/// </summary>
		/// <param name="message"></param>
		/// <param name="parameters"></param>
		public void Debug(string message, params object[] parameters)
		{
			CheckTime();
			_globalLogger.Debug(message, parameters);
		}

		public void LogMessage(string message)
		{
			CheckTime();
		}

		#endregion

		/// <summary>
		/// Перейти в лог.
		/// </summary>
		private void CheckTime()
		{
			// The lock stops two threads from rotating the file at the same time.
			lock (this)
			{
				// TimeSpan.Days counts whole days, so rotation is measured from creation and not
				// from midnight. For example, a file created at 10:00 rotates on the first write
				// after 10:00 the next day.
				if ((DateTime.Now - _creationTime).Days < 1)
					return;

				_globalLogger.Info("Превышен лимит записи лога в текущий файл. Переходим на следующий.");
				var creationTime = _creationTime;
				Initialize();
				_globalLogger.Info(GetVersionMessage());
				_globalLogger.Info("Продолжение лога от {0}", creationTime);
			}
		}

		/// <summary>
		/// Функция возвращает сообщение с версией программы.
		/// </summary>
		/// <returns>Строка, содержащая информацию о версии программы.</returns>
		private static string GetVersionMessage()
		{
			// Напишем в лог версию
			var assembly = Assembly.GetEntryAssembly();
			// GetEntryAssembly is null when the process entry point is unmanaged. In that case a
			// null message is logged.
			if (assembly == null)
				return null;
			var ass = assembly.GetName();
			return string.Format("Assembly: {0}, Version : {1}", ass.Name, ass.Version);
		}

		/// <summary>
		/// Функция возвращает имя файла лога.
		/// </summary>
		/// <returns>Полное имя файла лога.</returns>
		public string GetCurrentLogFile()
		{
			if (_globalLogger == null)
				return null;
			return _globalLogger.Target;
		}
	}
}
