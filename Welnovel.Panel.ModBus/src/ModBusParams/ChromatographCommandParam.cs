/*
 * Turns a ModBus write into a chromatograph command and reports the outcome as a ModBus status
 * byte. Each write first makes a new SessionId, then runs the matching executor call, then stores
 * the value and raises change notices. The stored Command therefore changes even when the call
 * fails. BoolToModBusError, shared with the other parameters here, maps a bool result to StatusOk
 * or StatusOtherError.
 */
using Welnovel.ModBus.Slave;
using Welnovel.Panel.ModBus.Helper;
using System;
using System.Runtime.CompilerServices;
using Welnovel.Converter;
using Welnovel.Panel.ModBus.Properties;

namespace Welnovel.Panel.ModBus.ModBusParams
{
    public class ChromatographCommandParam : UShortParam
    {
        #region Overrides of UShortParam
        private string _sessionId;
        protected override byte SetValue(ushort value)
        {
            // A fresh GUID string in braces is made on every write, whatever the command, and
            // Connect passes it on. Setting it through SetProperty notifies SessionId listeners
            // before the command runs.
            SessionId = Guid.NewGuid().ToString("B");
            var modBusStatus = RunCommand((ChromatographCommand)value);

            base.SetValue(value);
            // Command is raised after base.SetValue stores the new value, so a listener that
            // reads Command in its handler sees the new command.
            RaisePropertyChanged("Command");
            return modBusStatus;
        }

        #endregion

        #region Overrides of Param

        public override string Name
        {
            get { return ToString(); }
            set { }
        }

        #endregion

        #region Overrides of ModBusParam

        public override string Description
        {
            get { return string.Join(", ", Enum.GetNames(typeof(ChromatographCommand))); }
        }

        #endregion

        public string SessionId
        {
            get { return _sessionId; }
            set { SetProperty(ref _sessionId, value); }
        }

        public ChromatographCommand Command
        {
            // Derived from the stored Value with no field of its own, so it depends on the Command
            // notice raised in SetValue.
            get { return (ChromatographCommand)Value; }
        }

        private byte RunCommand(ChromatographCommand command)
        {
            var commandExecutor = ModBusCommandExecutorProvider.CommandExecutor;
            // With no executor, every command, None included, yields StatusOtherError.
            if (commandExecutor == null) return BoolToModBusError.StatusOtherError;

            switch (command)
            {
                case ChromatographCommand.None:
                    return BoolToModBusError.StatusOk;
                case ChromatographCommand.Connect:
                    return commandExecutor.Connect(SessionId).ToModBusError();
                case ChromatographCommand.Disconnect:
                    return commandExecutor.Disconnect().ToModBusError();
                // Each numbered pair calls the same executor method with channel argument 1 or 2.
                case ChromatographCommand.Start1:
                    return commandExecutor.StartAnalysis(1).ToModBusError();
                case ChromatographCommand.Start2:
                    return commandExecutor.StartAnalysis(2).ToModBusError();
                case ChromatographCommand.Stop1:
                    return commandExecutor.StopAnalysis(1).ToModBusError();
                case ChromatographCommand.Stop2:
                    return commandExecutor.StopAnalysis(2).ToModBusError();
                case ChromatographCommand.RunConfig:
                    return commandExecutor.RunConfig().ToModBusError();
                case ChromatographCommand.RunMethod1:
                    return commandExecutor.RunMethod(1).ToModBusError();
                case ChromatographCommand.RunMethod2:
                    return commandExecutor.RunMethod(2).ToModBusError();
                // Restart maps to the executor's Reboot.
                case ChromatographCommand.Restart:
                    return commandExecutor.Reboot().ToModBusError();
                case ChromatographCommand.ShutDown:
                    return commandExecutor.ShutDown().ToModBusError();
                case ChromatographCommand.Cooling:
                    return commandExecutor.Cooling().ToModBusError();
                case ChromatographCommand.Ignition:
                    return commandExecutor.Ignition().ToModBusError();
                default:
                    return BoolToModBusError.StatusOtherError;
            }
        }

        #region Overrides of Object

        public override string ToString()
        {
            return Resources.ChromatographCommandParam_Name;
        }

        #endregion
    }

    /// <summary>
    /// StatusOk (0) is returned for success and StatusOtherError for any failure. Callers therefore
    /// learn only whether a command succeeded, never the cause.
    /// </summary>
    internal static class BoolToModBusError
    {
        internal const byte StatusOk = 0;
        internal const byte StatusOtherError = 51;

        public static byte ToModBusError(this bool value)
        {
            return value ? StatusOk : StatusOtherError;
        }
    }
}
