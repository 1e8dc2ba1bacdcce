/*
 * Bundles a command with the parameter to run it with and an optional header. The command is given
 * either directly or as an Analytic31CommandType; in the second case it is looked up only when
 * Command is first read, and then kept.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.Classes
{
    /// <summary>
    /// ICommand with parameter
    /// </summary>
    public class CommandWithParam
    {
        #region Fields

        private Analytic31CommandType _commandType;
        private IAnalytic31Command _command;

        private readonly object _header;

        #endregion
        
        #region Constructor
        /// <summary />
        public CommandWithParam(IAnalytic31Command command, object param = null, object header = null)
        {
            _command = command;
            Param = param;
            _header = header;
        }

        /// <summary />
        public CommandWithParam(Analytic31CommandType commandType, object param = null)
        {
            // This constructor leaves _command null, so the Command getter resolves it from
            // _commandType later; _header stays null.
            _commandType = commandType;
            Param = param;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Interface to execute command
        /// </summary>
        public IAnalytic31Command Command
        {
            // For a command built from a type, the lookup runs on the first read and its result is
            // cached in _command, so later reads return the same instance.
            get { return _command ?? (_command = Analytic31Commands.GetCommand(_commandType)); }
        }

        /// <summary>
        /// Parameter of an ICommand
        /// </summary>
        public object Param { get; private set; }

        public string Header
        {
            get { return Utils.Cast<string>(_header); }
        }

        #endregion
    }
}
