/*
 * Holds a command together with the input element it targets; both are given to the constructor
 * and are read-only afterwards.
 */
using System.Windows;
using System.Windows.Input;

namespace Welnovel.Analytic31.UserControls.Classes
{
    /// <summary>
    /// Gui menu expanded
    /// </summary>
    public class MenuEx
    {
        /// <summary />
        public MenuEx(ICommand command, IInputElement commandTarget)
        {
            Command = command;
            CommandTarget = commandTarget;
        }

        /// <summary />
        public ICommand Command { get; private set; }

        /// <summary />
        public IInputElement CommandTarget { get; private set; }
    }
}
