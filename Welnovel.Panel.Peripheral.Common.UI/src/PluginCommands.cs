/*
 * Defines an observable list of plugin commands and a command class that hands execution and
 * enablement to its Execute and CanExecute events. WPF calls the explicit ICommand methods, and
 * these forward to those events. Display properties are set through the base SetProperty.
 */
using System.Collections.ObjectModel;

namespace Welnovel.Panel.Peripheral.Common.UI
{
    public class PluginCommands : ObservableCollection<IPluginCommand>
    {
    }

    public class PluginCommand : Welnovel.Panel.Peripheral.Common.Helpers.NotifyPropertyChanged, IPluginCommand
    {
        #region ICommand
        void System.Windows.Input.ICommand.Execute(object parameter)
        {
            // With no Execute handler subscribed, executing the command does nothing.
            if (Execute == null)
                return;

            Execute.Invoke(this, parameter);
        }

        bool System.Windows.Input.ICommand.CanExecute(object parameter)
        {
            // With no CanExecute handler, the command counts as enabled. With several handlers,
            // Invoke returns only the last handler's result.
            return (CanExecute == null || CanExecute.Invoke(this, parameter));
        }

        public event System.EventHandler CanExecuteChanged
        {
            add
            {
                // Handlers go straight to the global RequerySuggested event, so this class never
                // raises CanExecuteChanged itself. CommandManager.InvalidateRequerySuggested
                // forces a re-check.
                System.Windows.Input.CommandManager.RequerySuggested += value;
            }
            remove
            {
                System.Windows.Input.CommandManager.RequerySuggested -= value;
            }
        }
        #endregion

        public event System.Action<IPluginCommand, object> Execute;
        public event System.Func<IPluginCommand, object, bool> CanExecute;

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Text
        {
            get { return Name; }
        }

        private object _tooltip;
        public object Tooltip
        {
            get { return _tooltip; }
            set { SetProperty(ref _tooltip, value); }
        }

        private System.Windows.Media.Brush _icon;
        public System.Windows.Media.Brush Icon
        {
            get { return _icon; }
            set { SetProperty(ref _icon, value); }
        }

        private System.Windows.Media.Brush _disabledIcon;
        public System.Windows.Media.Brush DisabledIcon
        {
            get { return _disabledIcon; }
            set { SetProperty(ref _disabledIcon, value); }
        }

        /// <summary>
        /// Unlike the other properties, Gesture is a plain auto-property and is not set through
        /// SetProperty.
        /// </summary>
        public System.Windows.Input.InputGesture Gesture { get; set; }
    }
}
