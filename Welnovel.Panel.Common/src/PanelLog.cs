/*
 * Keeps the application journal in a lazily created single instance. The static Info, Warning and
 * Error methods skip null or empty text and build a LogMessage with the formatted message. They
 * add it to the observable Messages collection through PanelThreadHelper.BeginInvoke, publish it
 * at once as Details.LastMessage, and copy the unformatted text and arguments to EventsLogger.
 * Error messages also raise OnErrorMessage.
 */
using System;
using System.Collections.ObjectModel;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Common
{
    public class PanelLog
    {
        private ObservableCollection<LogMessage> _logMessages;
        private static PanelLog _instance;

        private readonly LogDetails _details;

        private PanelLog()
        {
            _details = new LogDetails();
        }

        public static LogDetails Details => Instance._details;

        public static PanelLog Init()
        {
            return Instance;
        }
        private static PanelLog Instance => _instance ?? (_instance = new PanelLog());

        public static ObservableCollection<LogMessage> LogMessages => Instance.Messages;

        public ObservableCollection<LogMessage> Messages =>
            _logMessages ?? (_logMessages = new ObservableCollection<LogMessage>());

        public static void InfoMessage(string message, params object[] parameters)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            Instance.AddMessage(new LogMessage()
            {
                MessagePrototype = message,
                Parameters = parameters,
                MessageType = LogMessageType.Info,
                Message = string.Format(message, parameters),
            });
            ToEventsLogger(message, parameters);
        }

        /// <summary>
        /// The optional action comes before params here and in ErrorMessage, so a caller passing
        /// format arguments must first pass an action or null.
        /// </summary>
        public static void WarningMessage(string message, Action action = null, params object[] parameters)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            Instance.AddMessage(new LogMessage()
            {
                MessagePrototype = message,
                Parameters = parameters,
                MessageType = LogMessageType.Warning,
                Message = string.Format(message, parameters),
                MessageAction = action
            });
            ToEventsLogger(message, parameters);
        }

        public static void ErrorMessage(string message, Action action = null, params object[] parameters)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            Instance.AddMessage(new LogMessage()
            {
                MessagePrototype = message,
                Parameters = parameters,
                MessageType = LogMessageType.Error,
                Message = string.Format(message, parameters),
                MessageAction = action
            });
            ToEventsLogger(message, parameters);
            // Handlers receive the formatted text, which is formatted a second time here.
            Instance.RaiseOnErrorMessage(string.Format(message, parameters));
        }

        /// <summary>
        /// Passes the format string and its arguments on unformatted, with a marker prefix so
        /// journal entries stand out in the event log.
        /// </summary>
        private static void ToEventsLogger(string message, params object[] parameters)
        {
            EventsLogger.Info("PanelLog", "!!!Journal Message!!! " + message, parameters);
        }

        /// <summary>
        /// The collection update is posted, so LastMessage can change before the message appears in
        /// Messages. Any exception is swallowed and the message is then lost.
        /// </summary>
        private void AddMessage(LogMessage message)
        {
            try
            {
                PanelThreadHelper.BeginInvoke(() => { Messages.Add(message); });

                Details.LastMessage = message;
            }
            catch { }

        }
        public event Action<string> OnErrorMessage;

        protected virtual void RaiseOnErrorMessage(string obj)
        {
            Action<string> handler = OnErrorMessage;
            if (handler != null) handler(obj);
        }

        /// <summary>
        /// Exposes the newest journal message both as a bindable property and as a plain event.
        /// </summary>
        public class LogDetails : NotifyPropertyChanged
        {
            private LogMessage _lastMessage;
            public LogMessage LastMessage
            {
                get { return _lastMessage; }
                // LastMessageChanged fires on every assignment, whatever SetProperty does with an
                // unchanged value.
                set
                {
                    SetProperty(ref _lastMessage, value);
                    InvokeLastMessageChanged(value);
                }
            }

            public event Action<LogMessage> LastMessageChanged;
            protected virtual void InvokeLastMessageChanged(LogMessage message)
            {
                var handler = LastMessageChanged;
                if (handler != null) handler(message);
            }
        }
    }
}
