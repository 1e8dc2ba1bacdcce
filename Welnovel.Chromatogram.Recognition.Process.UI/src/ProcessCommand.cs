/*
 * Wraps a pair of delegates as a WPF ICommand with display data: a hint, a text and brushes for
 * the enabled and disabled states. The static CreateCommand overloads build instances, and the
 * icon overload looks up both brushes by resource key. Availability is re-queried either by WPF's
 * CommandManager or explicitly through RaiseCanExecuteChanged. Icon changes go out through
 * PropertyChanged so bound images refresh.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Chromatogram.Recognition.Process.UI
{
    public class ProcessCommand : IProcessCommand, ICommand, System.ComponentModel.INotifyPropertyChanged
    {
        #region Implement ICommand

        /// <summary>
        /// Either delegate may be null: with no predicate the command is never executable, and with
        /// no action Execute does nothing.
        /// </summary>
        private readonly Predicate<object> _canExecuteHandler;
        private readonly Action<object> _executeHandler;

        #endregion

        /// <summary>
        /// Set once from the constructor's hint. Text starts with the same value but raises no
        /// change notification when reassigned.
        /// </summary>
        public string Hint { get; private set; }

        public string Text { get; set; }

        private Brush _icon;
        public Brush Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }

        private Brush _disabledIcon;
        public Brush DisabledIcon
        {
            get { return _disabledIcon; }
            set
            {
                _disabledIcon = value;
                OnPropertyChanged("DisabledIcon");
            }
        }

        public ProcessCommand(Action<object> executed, Predicate<object> canExecute, string hint = null)
        {
            Hint = Text = hint;
            _executeHandler = executed;
            _canExecuteHandler = canExecute;
        }

        public void Execute(object parameter)
        {
            if (_executeHandler != null)
            {
                _executeHandler(parameter);
            }
        }

        public bool CanExecute(object parameter)
        {
            return (_canExecuteHandler != null && _canExecuteHandler(parameter));
        }

        private event EventHandler _canExecuteChanged;

        /// <summary>
        /// Each handler joins the private event fired by RaiseCanExecuteChanged and also
        /// CommandManager.RequerySuggested. Removal detaches it from both so the two lists stay in
        /// step.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                _canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        public void RaiseCanExecuteChanged()
        {
            this.OnCanExecuteChanged();
        }
        protected virtual void OnCanExecuteChanged()
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null reference.
            EventHandler eventHandler = this._canExecuteChanged;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        public static IProcessCommand CreateCommand(Action<object> executed, string hint = null)
        {
            return new ProcessCommand(
                executed, 
                a => true, 
                hint);
        }

        public static IProcessCommand CreateCommand(Action<object> executed, Predicate<object> canExecute, string hint = null)
        {
            return new ProcessCommand(
                executed,
                canExecute,
                hint);
        }

        public static IProcessCommand CreateCommand(
            Action<object> executed, 
            Predicate<object> canExecute, 
            string icon, 
            string disabledIcon, 
            string hint = null)
        {
            return new ProcessCommand(
                executed,
                canExecute,
                hint)
            {
                Icon = Application.Current.TryFindResource(icon) as Brush,
                DisabledIcon = Application.Current.TryFindResource(disabledIcon) as Brush
            };
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            var localPropertyChanged = PropertyChanged;
            if (localPropertyChanged != null)
            {
                localPropertyChanged(
                    this, 
                    new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
