/*
 * A WPF ICommand that also carries display data (text, hint, icons, overlay and key gesture) and
 * raises property-change notification for it. Static CreateCommand factories build these commands.
 * Execution and availability come from delegates passed to the constructor. Each CanExecuteChanged
 * subscriber is attached both to a private event raised by Refresh and to
 * CommandManager.RequerySuggested. Some factories register the command in Analytic31Commands by
 * its Type, and others return two-stage Analytic31Command2 instances whose icon and hint depend on
 * a condition.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    public class Analytic31Command: BasePropertyChanged, IAnalytic31Command
    {
        private readonly Predicate<object> _canExecuteHandler;
        private readonly Action<object> _executeHandler;

        /// <summary>
        /// _originalHint keeps the hint as given, while _hint is what the Hint getter returns.
        /// SetupHint rebuilds _hint whenever the hint or the gesture changes.
        /// </summary>
        private string _originalHint;
        private string _hint;
        private Brush _icon;
        private Brush _disabledIcon;
        private KeyGesture _gesture;
        private string _text;
        private object _overlay;
        private bool _showText;
        private bool _showIcon;

        /// <summary>
        /// Only ShowIcon is turned on here. ShowText stays false until SetText, SetupView or its
        /// setter changes it.
        /// </summary>
        public Analytic31Command()
        {
            ShowIcon = true;
        }

        public string Hint
        {
            get { return _hint; }
            // The setter is protected, so only the constructor and subclasses such as
            // Analytic31Command2 change the hint.
            protected set
            {
                _originalHint = value;
                SetupHint();
            }
        }

        [Localizable(false)]
        private void SetupHint()
        {
            // With no gesture the hint is shown as is. With a gesture, its display string for the
            // current UI culture is appended in parentheses: hint "Open" with a gesture displayed
            // as "Ctrl+Q" gives "Open (Ctrl+Q)".
            if (Gesture == null)
            {
                _hint = _originalHint;
            }
            else
            {
                _hint = string.Format(@"{0} ({1})", _originalHint, Gesture.GetDisplayStringForCulture(CultureInfo.CurrentUICulture));
            }
            OnPropertyChanged("Hint");
        }

        public Brush Icon
        {
            get { return _icon; }
            set { _icon = value; OnPropertyChanged("Icon"); }
        }

        public Brush DisabledIcon
        {
            get { return _disabledIcon; }
            set { _disabledIcon = value; OnPropertyChanged("DisabledIcon"); }
        }

        public KeyGesture Gesture
        {
            get { return _gesture; }
            // Setting the gesture rebuilds the hint, so a SetKeyGesture call after creation also
            // updates the hint text.
            set
            {
                _gesture = value;
                SetupHint();
            }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; OnPropertyChanged("Text"); }
        }

        public object Overlay
        {
            get { return _overlay; }
            set
            {
                _overlay = value;
                OnPropertyChanged("Overlay");
            }
        }

        public string Name { get; set; }

        public bool ShowText
        {
            get { return _showText; }
            set
            {
                _showText = value;
                OnPropertyChanged("ShowText");
            }
        }

        public bool ShowIcon
        {
            get { return _showIcon; }
            set
            {
                _showIcon = value;
                OnPropertyChanged("ShowIcon");
            }
        }

        /// <summary>
        /// Sets both visibility flags in one chainable call; by default icon and text are both
        /// shown.
        /// </summary>
        public IAnalytic31Command SetupView(bool showIcon = true, bool showText = true)
        {
            ShowIcon = showIcon;
            ShowText = showText;
            return this;
        }

        public Analytic31CommandType Type { get; set; }
        #region Constructors Initializers

        public Analytic31Command(Action<object> executed, Predicate<object> canExecute, string hint = null)
            : this()
        {
            // One string feeds the hint, the text and the name. A null hint leaves all three null,
            // to be filled later as Analytic31Command2 does.
            Hint = Text = Name = hint;
            //если команда создана без hint, то hint надо будет инициилизировать позднее
            _executeHandler = executed;
            _canExecuteHandler = canExecute;
        }

        #endregion

        #region ICommand Members

        public void Execute(object parameter)
        {
            // With no execute delegate the call does nothing.
            if (_executeHandler != null)
                _executeHandler(parameter);
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is never executable.
            return (_canExecuteHandler != null) && _canExecuteHandler(parameter);
        }

        private event EventHandler _canExecuteChanged;

        public event EventHandler CanExecuteChanged
        {
            // Each subscriber goes into two places. The private event is raised by CallRefresh for
            // this command alone, and CommandManager.RequerySuggested is raised by WPF for all
            // commands. Removal undoes both.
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


        #endregion

        protected void CallRefresh()
        {
            // When GuiUtils.CheckAccess reports the wrong thread, the method queues itself through
            // GuiUtils.BeginInvoke and returns. The handlers then run only from the queued call.
            if (!GuiUtils.CheckAccess())
            {
                GuiUtils.BeginInvoke(CallRefresh);
                return;
            }

            var handler = _canExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Virtual, so Analytic31Command2 can update its stage-dependent icon and hint before
        /// listeners are notified.
        /// </summary>
        public virtual void Refresh()
        {
            CallRefresh();
        }

        /// <summary>
        /// CanExecute is always true here, and the command is not registered.
        /// </summary>
        public static IAnalytic31Command CreateCommand(Action<object> executed, string hint = null)
        {
            return new Analytic31Command(executed, (a) => true, hint);
        }

        /// <summary>
        /// Registers the command. RegisterCommand skips the Undefined type and throws if a command
        /// of the same type is already registered.
        /// </summary>
        public static IAnalytic31Command CreateCommand(Action<object> executed, Predicate<object> canExecute, string hint = null,
            Analytic31CommandType commandType = Analytic31CommandType.Undefined)
        {
            var result = new Analytic31Command(executed, canExecute, hint)
                             {
                                 Type = commandType,
                             };
            Analytic31Commands.RegisterCommand(result);
            return result;
        }

        /// <summary>
        /// Icon resource names are turned into brushes through GuiUtils.GetBrush before the command
        /// is registered.
        /// </summary>
        public static IAnalytic31Command CreateCommand(Action<object> executed, Predicate<object> canExecute,
            //Ресурсы
            [Localizable(false)] string icon, [Localizable(false)] string disabledIcon, string hint = null, Analytic31CommandType type = Analytic31CommandType.Undefined
            )
        {
            var result = new Analytic31Command(executed, canExecute, hint)
                             {
                                 Icon = GuiUtils.GetBrush(icon, true),
                                 DisabledIcon = GuiUtils.GetBrush(disabledIcon, true),
                                 Type = type,
                             };
            Analytic31Commands.RegisterCommand(result);
            return result;
        }

        /// <summary>
        /// Takes ready brushes. Type keeps its default and the command is not passed to
        /// RegisterCommand.
        /// </summary>
        public static IAnalytic31Command CreateCommand(Action<object> executed, Predicate<object> canExecute,
            //Иконки
            Brush icon, Brush disabledIcon, string hint = null)
        {
            return new Analytic31Command(executed, canExecute, hint)
                         {
                             Icon = icon,
                             DisabledIcon = disabledIcon,
                         };
        }

        /// <summary>
        /// The first-stage brushes are applied to Icon and DisabledIcon. SetSecondStageParam then
        /// captures them as the first-stage pair and calls InitProps, which picks the stage, icons
        /// and hint at once. The command is not registered.
        /// </summary>
        public static IAnalytic31Command CreateCommand(Action<object> executed, Predicate<object> canExecute,
            //Для команд со вторым этапом, используют иконки, хинты из ресурсов
            Func<bool> secondStage, [Localizable(false)] string icon,
            [Localizable(false)] string icon2, [Localizable(false)] string disabledIcon,
            [Localizable(false)] string disabledIcon2, string hint1, string hint2)
        {
            var result = new Analytic31Command2(executed, canExecute, hint1, hint2)
            {
                Icon = GuiUtils.GetBrush(icon, true),
                DisabledIcon = GuiUtils.GetBrush(disabledIcon, true)
            };
            result.SetSecondStageParam(secondStage, icon2, disabledIcon2);
            return result;
        }

        /// <summary>
        /// Only the stage condition is stored and InitProps is not called. Hint and Text stay null
        /// and the icons stay unset until Refresh or SetupIcons runs.
        /// </summary>
        public static IAnalytic31Command CreateCommand(Action<object> executed, Predicate<object> canExecute,
            //Для команд со вторым этапом, иконки уже подставлены, используют хинты из ресурсов
            Func<bool> secondStage, string hint1, string hint2
            )
        {
            var result = new Analytic31Command2(executed, canExecute, hint1, hint2);
            result.SetSecondStage(secondStage);
            return result;
        }
    }
}
