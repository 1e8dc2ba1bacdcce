using System;
using System.Windows;
using System.Windows.Input;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.Periphery.LAS2.UI.Helpers
{
    /// <summary>
    /// IPluginCommand implementation
    /// </summary>
    public class PluginCommand : IPluginCommand
    {
        #region Implementation of ICommand
        public void Execute(object parameter)
        {
            RaiseOnExecute();
        }

        public bool CanExecute(object parameter)
        {
            return RaiseOnCanExecute();
        }

        /// <summary>
        /// Subscribers are forwarded to CommandManager.RequerySuggested, so CanExecute is
        /// re-queried whenever WPF suggests a requery.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        #endregion

        #region Implementation of IPluginCommand

        /// <summary>
        /// The name

        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The tooltip

        /// </summary>
        public object Tooltip { get; set; }

        /// <summary>
        /// The icon

        /// </summary>
        public System.Windows.Media.Brush Icon { get; set; }

        /// <summary>
        /// The disabled icon

        /// </summary>
        public System.Windows.Media.Brush DisabledIcon { get; set; }

        /// <summary>
        /// The gesture

        /// </summary>
        public InputGesture Gesture { get; set; }
 
        /// <summary>
        /// Event callback for can execute
        /// </summary>
        public event Func<PluginCommand, bool> OnCanExecute;

        /// <summary>
        /// Event callback for execute
        /// </summary>
        public event Action<PluginCommand> OnExecute;


        /// <summary>
        /// Execute the OnCanExecute Event

        /// </summary>
        /// <returns></returns>
        protected virtual bool RaiseOnCanExecute()
        {
            // Copying the handler first means an unsubscribe between the null check and the call
            // cannot cause a null call.
            var handler = OnCanExecute;
            // With no subscriber the command can always execute; with several, only the last
            // handler's result counts.
            return handler == null || handler(this);
        }

        /// <summary>
        /// Execute the OnExecute Event

        /// </summary>
        protected virtual void RaiseOnExecute()
        {
            // With no subscriber, Execute does nothing.
            var handler = OnExecute;
            if (handler != null)
                handler(this);
        }

        #endregion
    }
}
