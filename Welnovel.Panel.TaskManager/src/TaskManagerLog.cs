/*
 * Keeps an observable list of task manager log entries and mirrors each one to a file log writer
 * and the panel log, and error entries to the audit as well. LogMessage creates an entry and adds
 * it through PanelThreadHelper. The collection's change handler then hooks the entry and writes
 * it. Because the hook stays in place, assigning a new Message to an entry already in the list
 * writes it again. Error entries get a list of instrument parameters flagged Wrong appended before
 * writing, and each write raises OnLogMessage with the type and text.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.Panel.Auditing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Welnovel.Logger;
using Welnovel.Panel.TaskManager.Properties;

namespace Welnovel.Panel.TaskManager
{
    /// <summary>
    /// Each setter names FormattedMessage as a dependent property, because that text is built from
    /// Time and Message.
    /// </summary>
    public class TaskManagerLogEntry : NotifyPropertyChanged, IPeripheryLogEntry
    {
        private PeripheryLogMessageType _type;
        public PeripheryLogMessageType Type
        {
            get { return _type; }
            set
            {
                SetProperty(ref _type, value,
                    () => Type,
                    nameof(FormattedMessage));
            }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                SetProperty(ref _message, value,
                    () => Message,
                    nameof(FormattedMessage));
            }
        }

        /// <summary>
        /// These assignments happen before the entry is in the log's collection, so they cause no
        /// log write. Time is stamped at construction.
        /// </summary>
        public TaskManagerLogEntry(PeripheryLogMessageType type, string message)
        {
            Type = type;
            Message = message;
            Time = DateTime.Now;
        }

        private DateTime _time;
        public DateTime Time
        {
            get { return _time; }
            set
            {
                SetProperty(ref _time, value,
                    () => Time,
                    nameof(FormattedMessage));
            }
        }


        public string FormattedMessage
        {
            get { return ToString(); }
        }

        public override string ToString()
        {
            // Time is formatted with the current culture's default date-time pattern.
            return string.Format("{0} - {1}", Time, Message);
        }
    }

    public class TaskManagerLog : IPeripheryPluginMasterLog
    {

        /// <summary>
        /// Entries added here are written to the logs by EnriesCollectionChanged; removed entries
        /// are unhooked there.
        /// </summary>
        private readonly ObservableCollection<TaskManagerLogEntry> _logEntries
            = new ObservableCollection<TaskManagerLogEntry>();

        public TaskManagerLog()
        {
            // The log folder is the entry assembly's CodeBase file name without extension,
            // combined with TaskManager. The writer is created lazily on first use, while Sweep
            // runs on the folder immediately.
            var logFolder = Path.Combine(Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetEntryAssembly().GetName().CodeBase) ?? "", "TaskManager");
            _logWriter = new Lazy<ILogWriter>(() => LogManager.GetLogWriter(logFolder));
            LogManager.Sweep(logFolder, false, 30);
            _logEntries.CollectionChanged += EnriesCollectionChanged;
        }

        /// <summary>
        /// Read only by GetWrongParams; while it is unset, error entries get no parameter list.
        /// </summary>
        internal IInstrument2 Instrument { get; set; }
        private void EnriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewItems or OldItems is null when a change carries no items of that kind.
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems.OfType<TaskManagerLogEntry>())
                {
                    item.PropertyChanged += EntryPropertyChanged;
                    WriteLog(item);
                }
            }

            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems.OfType<TaskManagerLogEntry>())
                {
                    item.PropertyChanged -= EntryPropertyChanged;
                }
            }
        }

        private readonly Lazy<ILogWriter> _logWriter;

        private void WriteLog(TaskManagerLogEntry entry)
        {
            // Each type goes to the file writer and the panel log. Any type other than Info, Error
            // or Warning throws before OnLogMessage is raised.
            switch (entry.Type)
            {
                case PeripheryLogMessageType.Info:
                    _logWriter.Value.Info(entry.Message);
                    PanelLog.InfoMessage(entry.Message);
                    break;
                case PeripheryLogMessageType.Error:
                    // The handler is detached while appending, so the change to Message does not
                    // reenter WriteLog through EntryPropertyChanged; the error is written once with
                    // the parameter list.
                    entry.PropertyChanged -= EntryPropertyChanged;
                    entry.Message += GetWrongParams();
                    entry.PropertyChanged += EntryPropertyChanged;
                    _logWriter.Value.Error(entry.Message);
                    TaskManagerAudit.Error(entry.Message);
                    PanelLog.InfoMessage(entry.Message);
                    break;
                case PeripheryLogMessageType.Warning:
                    _logWriter.Value.Warn(entry.Message);
                    PanelLog.InfoMessage(entry.Message);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            RaiseOnLogMessage(string.Format("{0} {1}", entry.Type, entry.Message));
        }

        private string GetWrongParams()
        {
            try
            {
                if (Instrument == null)
                    return null;

                // ToArray takes a snapshot of Params before filtering. Grouping by a key built
                // from DeviceId and DeviceNumber lists each device's wrong parameters together.
                var grouped = Instrument.Params.ToArray().Where(p => p.Wrong).GroupBy(p => p.Id.DeviceId + p.Id.DeviceNumber).ToArray();
                if (!grouped.Any())
                    return null;

                var builder = new StringBuilder();
                builder.AppendLine();
                builder.AppendLine(Resources.TaskManagerLog_GetWrongParams);
                foreach (var groupped in grouped)
                {
                    foreach (var param in groupped)
                    {
                        // Each line gives the device name, device id and parameter name, followed
                        // by measured != controlled.
                        builder.AppendLine(string.Format("{0}{1}{2} {3} != {4}", param.Info.Device.Name, param.Id.DeviceId, param.Info.Name, param.Measured, param.Controlled));
                    }
                }

                return builder.ToString();
            }
            catch
            {
                // Any failure yields null; appending null leaves the error text unchanged, so the
                // entry is still written.
                return null;
            }
        }

        public event Action<string> OnLogMessage;

        private void EntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Message changes cause a rewrite; Type and Time changes are ignored here.
            if (e.PropertyName != "Message")
                return;

            var entry = sender as TaskManagerLogEntry;
            if (entry == null)
                return;

            WriteLog(entry);
        }

        public IPeripheryLogEntry LogMessage(PeripheryLogMessageType messageType, string message)
        {
            var logEntry = new TaskManagerLogEntry(messageType, message);
            //entries will destroyed in non ui thread
            PanelThreadHelper.Invoke(() => _logEntries.Add(logEntry));
            // The returned entry is the live object, so once it is in the list, setting its
            // Message writes another log line.
            return logEntry;
        }

        public System.Collections.Generic.IEnumerable<TaskManagerLogEntry> LogEntries
        {
            get { return _logEntries; }
        }

        public void Clear()
        {
            // Entries are removed from the list only; nothing is written to the logs.
            _logEntries.Clear();
        }

        protected virtual void RaiseOnLogMessage(string message)
        {
            // The delegate is copied first, so a handler removed between the check and the call
            // cannot lead to invoking null.
            var handler = OnLogMessage;
            if (handler != null) handler(message);
        }
    }
}
