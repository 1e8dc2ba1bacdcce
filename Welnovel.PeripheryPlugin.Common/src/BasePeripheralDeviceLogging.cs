/*
 * Gives each peripheral device object its own log writer and sends formatted messages and
 * exceptions to it. The writer is created on first use, in a folder under StorageHelper.LogPath
 * named after the device Id. Every Log2File variant and every exception overload builds a
 * LogEventArgs and passes it to the central LogObject. LogObject records the last exception,
 * raises HaveErrorMessage on any error type, and picks the writer call by exception, collapsed
 * group or type name. Because the writer is built from Id when first needed, Id must be set before
 * the first message is logged; changing Id later does not move an existing log.
 */
using System;
using Welnovel.Logger;
using StaticLog = Welnovel.Analytic31.CommonClasses.StaticLog;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.PeripheryPlugin.Common
{
    public abstract class BasePeripheralDeviceLogging
    {
        public abstract string Id { get; protected set; }

        public ILogWriter Logger
        {
            get
            {
                // The writer is created once, on the first access, from the current Id, and is
                // then reused for the object's lifetime.
                return _logger ?? (_logger = CreateLogger(Id));
            }
        }

        private ILogWriter _logger;

        private ILogWriter CreateLogger(string path)
        {
            // Colons left after MakeDirectoryNameValid are turned into '+', so the Id becomes a
            // single folder name under the shared log path.
            var logPath = System.IO.Path.Combine(StorageHelper.LogPath, Utils.MakeDirectoryNameValid(path).Replace(':', '+'));
            var logger = LogManager.GetLogWriter(logPath);

            // Old files in this log folder are swept by a background invocation, so creating the
            // logger does not wait for it. Any exception from the sweep is swallowed so it cannot
            // break logging.
            Utils.BeginInvoke(() =>
            {
                try
                {
                    LogManager.Sweep(logPath, false, 7);
                }
                catch (Exception)
                {
                }
            });

            // The first entry of each newly created writer is the device Id.
            logger.Info(Id);

            return logger;
        }

        public void LogInfo2File(string messsage, params object[] args)
        {
            Log2File("Info", messsage, args);
        }

        public void LogError2File(string message, params object[] args)
        {
            Log2File("Error", message, args);
        }

        public void LogError2File(Exception ex)
        {
            Log2File("Error", "{0}", ex.ToString());
        }

        public void Log2File(string type, string message, params object[] args)
        {
            // A null message is formatted as an empty string. The args go through string.Format,
            // so the placeholders in message must match args.
            LogObject(null, new Welnovel.Analytic31.CommonClasses.LogEventArgs(string.Format(message ?? string.Empty, args), type));
        }

        public void Log2FileCollapsed(string collapsedGroup, string type, string message, params object[] args)
        {
            LogObject(null, new Welnovel.Analytic31.CommonClasses.LogEventArgs(string.Format(message ?? string.Empty, args), type) { CollapsedGroup = collapsedGroup });
        }

        public void Log2FileCollapsedByCondition(string collapsedGroup, Func<bool> collapseCondition, string type, string message, params object[] args)
        {
            // The collapsed group is used only when a condition is given and it returns true.
            // Otherwise the group is null and LogObject writes the message normally by type.
            var group =  collapseCondition != null && collapseCondition() ? collapsedGroup : null;
            LogObject(null, new Welnovel.Analytic31.CommonClasses.LogEventArgs(string.Format(message ?? string.Empty, args), type) { CollapsedGroup = group });
        }

        public void LogObject(object sender, Exception ex, bool isProcessing = false)
        {
            LogObject(sender, new Welnovel.Analytic31.CommonClasses.LogEventArgs(ex, isProcessing));
        }

        public void LogObject(object sender, string type, string message, params object[] args)
        {
            // Unlike Log2File, message is not replaced when null here, so string.Format receives
            // it as given.
            LogObject(sender, new Welnovel.Analytic31.CommonClasses.LogEventArgs(string.Format(message, args), type));
        }

        /// <summary>
        /// LogObject only ever sets this to true; resetting it is left to callers.
        /// </summary>
        public bool HaveErrorMessage { get; set; }

        public Exception LastException { get; set; }

        public void LogObject(object sender,Welnovel.Analytic31.CommonClasses.LogEventArgs args)
        {
            var ex = args.Exception;
            if (ex != null)
            {
                LastException = ex;
            }

            // This is a case-insensitive substring test, so a type such as "CriticalError" sets
            // the flag. The switch below sends only the exact "Error" to Logger.Error.
            if (!HaveErrorMessage && args.Type.IndexOf("Error", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HaveErrorMessage = true;
            }

            // An exception takes priority over both the collapsed group and the type, and is
            // written as an error.
            if (ex != null)
            {
                Logger.Error(ex);
            }
            else
            {
                // A non-empty group sends the message through WriteCollapsed with its type,
                // bypassing the Info/Error switch.
                if (!string.IsNullOrEmpty(args.CollapsedGroup))
                {
                    Logger.WriteCollapsed(args.CollapsedGroup, args.Type, args.Text);
                }
                else
                {
                    // Only the exact strings "Info" and "Error" get dedicated calls; any other
                    // type is passed through Write unchanged.
                    switch (args.Type)
                    {
                        case "Info":
                            Logger.Info(args.Text);
                            break;
                        case "Error":
                            Logger.Error(args.Text);
                            break;
                        default:
                            Logger.Write(args.Type, args.Text);
                            break;
                    }
                }

            }
        }
    }
}
