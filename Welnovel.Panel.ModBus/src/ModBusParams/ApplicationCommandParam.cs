/*
 * Turns a ModBus write of one unsigned 16-bit value into an application command and returns that
 * command's ModBus status byte. SetValue stores the value through the base class, casts it to
 * ApplicationCommand and passes it to RunCommand. Open goes to whatever handler is attached to
 * OnOpen. Every other command goes to the executor from ModBusCommandExecutorProvider, and its
 * bool result becomes StatusOk or StatusOtherError.
 */
using Welnovel.ModBus.Slave;
using Welnovel.Panel.ModBus.Helper;
using System;
using Welnovel.Panel.ModBus.Properties;

namespace Welnovel.Panel.ModBus.ModBusParams
{
    public class ApplicationCommandParam : UShortParam
    {
        #region Overrides of UShortParam

        /// <summary>
        /// The value is stored before the command runs, so it is kept even when the command fails
        /// and StatusOtherError is returned.
        /// </summary>
        protected override byte SetValue(ushort value)
        {
            base.SetValue(value);
            return RunCommand((ApplicationCommand)value);
        }

        #endregion

        private byte RunCommand(ApplicationCommand command)
        {
            // Open is handled before the executor lookup, so it works even when no executor is
            // set.
            if (command == ApplicationCommand.Open) return RaiseOnOpen();

            var commandExecutor = ModBusCommandExecutorProvider.CommandExecutor;
            if (commandExecutor == null) return BoolToModBusError.StatusOtherError;

            switch (command)
            {
                case ApplicationCommand.None:
                    return true.ToModBusError();
                case ApplicationCommand.Show:
                    return commandExecutor.Show().ToModBusError();
                case ApplicationCommand.Open:
                    return true.ToModBusError();
                case ApplicationCommand.Close:
                    return commandExecutor.Close().ToModBusError();
                case ApplicationCommand.Restart:
                    return commandExecutor.Restart().ToModBusError();
                case ApplicationCommand.RunAnalytic:
                    return commandExecutor.RunAnalytic().ToModBusError();
                default:
                    return BoolToModBusError.StatusOtherError;
            }
        }

        #region Event OnOpen

        public event Func<byte> OnOpen;

        /// <summary>
        /// The event is read into a local first so the null check and the call use the same
        /// delegate. With no subscriber, Open reports StatusOtherError. With several subscribers,
        /// the multicast call returns only the last handler's byte.
        /// </summary>
        protected virtual byte RaiseOnOpen()
        {
            var handler = OnOpen;
            return handler != null ? handler() : BoolToModBusError.StatusOtherError;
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
            // Lists every command name, separated by commas, as help text for the register.
            get { return string.Join(", ", Enum.GetNames(typeof(ApplicationCommand))); }
        }

        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            return Resources.ApplicationCommandParam_Name;
        }

        #endregion
    }
}
