/*
 * Records one scheduler run as it happens: it builds a Plan in memory and writes it to a new log
 * file named after the run. A ChangeTracker watches the plan, and every change restarts a one-shot
 * 100 ms timer, so a burst of edits ends in a single save. Callers append data in order:
 * NewSequence first, then NewEvent, then chromatograms and messages for the current or a given
 * event, each under a lock on this instance. Messages are also gathered into one list, where
 * back-to-back repeats collapse into the latest entry.
 */
using System;
using System.Collections.ObjectModel;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Scheduler.Log.Helpers;
using System.IO;
using System.Linq;
using System.Threading;

namespace Welnovel.Panel.Scheduler.Log
{
	public class SchedulerLogWriter : IDisposable
	{
		private readonly string _name;
		private readonly Plan _plan;
		private readonly ChangeTracker _changeTracker;
		private readonly Timer _writeTimer;
		private Sequence _currentSequence;
		private Event _currentEvent;

		private readonly string _logFileName;

		public SchedulerLogWriter(string name, string planFile, string connectionName, string samplerName, string instrumentSerial)
		{
			_name = name;
			_plan = new Plan
			        	{
			        		Name = name,
			        		File = planFile,
			        		Connection = connectionName,
			        		Sampler = samplerName,
			        		InstrumentSerial = instrumentSerial,
			        	};
			// The tracker's Changed event is what triggers saving.
			_changeTracker = new ChangeTracker(_plan, null, 50);
			_changeTracker.Changed += PlanChanged;

			// Invalid characters are removed from the name before it is used to build the file
			// name.
			_logFileName = PathHelper.GetNewLogFileName(CorrectFileName(name));
			
			var logFolder = Path.GetDirectoryName(_logFileName);
			if (!Directory.Exists(logFolder))
				Directory.CreateDirectory(logFolder);

			// Made with no due time, so the timer waits until SavePlan arms it; the immediate save
			// makes the file exist from the start.
			_writeTimer = new Timer(state => SaveSync());
			SaveSync();
		}

		/// <summary>
		/// Удаляет недопустимые символы в имени файла
		/// </summary>
		private static string CorrectFileName(string fileName)
		{
			// Each invalid character is removed in turn. Example: "Run/1" becomes "Run1", since
			// '/' is never allowed in a file name.
			return Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c.ToString(), string.Empty));
		}

		private void SaveSync()
		{
			_plan.Save(_logFileName);
		}

		private void PlanChanged(object sender, EventArgs e)
		{
			SavePlan();
		}

		private void SavePlan()
		{
			// Due time 100 ms with period 0 fires once, and each call starts the wait again.
			// Example: three changes 30 ms apart give one save about 100 ms after the last.
			_writeTimer.Change(100, 0);
		}

		/// <summary>
		/// The handler is removed and the timer disposed before a final direct save, so changes
		/// still waiting on the timer are written.
		/// </summary>
		public void Dispose()
		{
			_changeTracker.Changed -= PlanChanged;
			_writeTimer.Dispose();
			SaveSync();
		}

		public Sequence NewSequence(string run)
		{
			lock (this)
			{
				_currentSequence = new Sequence { Run = run };
				PanelThreadHelper.Invoke(() => _plan.Sequences.Add(_currentSequence));
				return _currentSequence;
			}
		}

		public Event NewEvent()
		{
			lock (this)
			{
				// NewSequence must have been called first.
				if (_currentSequence == null)
					throw new Exception("Нет текущей серии");
				_currentEvent = new Event();
				PanelThreadHelper.Invoke(() => _currentSequence.Events.Add(_currentEvent));
				return _currentEvent;
			}
		}

		public string NewChromatogram(string chromatogram, Event @event = null)
		{
			Event currentEvent;

			lock (this)
			{
				// An explicit event wins over the current one, so output can be attached to an
				// earlier event.
				currentEvent = @event ?? _currentEvent;
				if (_currentSequence == null)
					throw new Exception("Нет текущей серии");
				if (currentEvent == null)
					throw new Exception("Нет текущего события");
	            PanelThreadHelper.Invoke(() => currentEvent.Chromatograms.Add(chromatogram));
				return chromatogram;
			}
		}

        public string NewMessage(string message, Event @event = null)
		{
			return NewMessage(message, false, null, @event);
		}

		public string NewMessage(string message, bool isError, string messageOwner, Event @event = null)
		{
			Message mes;
			lock (this)
			{
				if (_currentSequence == null)
					throw new Exception("Нет текущей серии");
				var currentEvent = @event ?? _currentEvent;
				if (currentEvent == null)
					throw new Exception("Нет текущего события");
				// Always a SmartMessage, so Same compares both Value and Source.
				mes = new SmartMessage { Time = DateTime.Now, Value = message, IsError = isError, Source = messageOwner };
                PanelThreadHelper.Invoke(() =>
				{
					currentEvent.Messages.Add(mes);
					//if так как ворнингов несколько, как правило, подряд, агрегируем их
					if (mes.Same(_lastMessage))
					{
						_messages.Remove(_lastMessage);
						_messages.Add(mes);
					}
					else
						_messages.Add(mes);
					_lastMessage = mes;
				});

				return message;
			}
		}

		public Sequence CurrentSequence { get { return _currentSequence; } }

		public Event CurrentEvent { get { return _currentEvent; } }

		public Plan Plan { get { return _plan; } }

		/// <summary>
		/// Starts null; Same(null) returns false, so the first message is simply appended.
		/// </summary>
		private Message _lastMessage;
		private readonly ObservableCollection<Message> _messages = new ObservableCollection<Message>();

		public ObservableCollection<Message> Messages
		{
			get { return _messages; }
		}
	}
}
