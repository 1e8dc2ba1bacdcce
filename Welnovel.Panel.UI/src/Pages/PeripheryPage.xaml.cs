namespace Welnovel.Panel.UI.Pages
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using Welnovel.Account;
    using Welnovel.Chromatogram;
    using Welnovel.Converter.Logger;
    using Welnovel.Panel.Common;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives;
    using Welnovel.Panel.Common.Primitives.Helpers;
    using Welnovel.Panel.Periphery.Common;
    using Welnovel.Panel.Periphery.Common.Ui;
    using Welnovel.Panel.Periphery.Common.Ui.Helpers;
    using Welnovel.Panel.Profile;
    using Welnovel.Panel.TaskManager;
    using Welnovel.Panel.UI.Common;
    using Welnovel.Panel.UI.Common.Helpers;
    using Welnovel.Panel.UI.Controls;
    using Welnovel.Panel.UI.Properties;

    using UI.Common;
    using UI.Common.Controls;

    /// <summary>
    /// Страница режима "Периферия"
    /// </summary>
    public partial class PeripheryPage : IPanelPage, IPeripheryPage
	{
        #region Static Fields

        /// <summary>
        /// This holds the singleton. Reset clears it, so the next access to Instance builds a new
        /// page.
        /// </summary>
        internal static PeripheryPage _instance;

        /// <summary>
        /// Идентификатор свойства TaskManager
        /// </summary>
        public static readonly DependencyProperty TaskManagerProperty = DependencyProperty.Register(
            "TaskManager", 
            typeof(TaskManager), 
            typeof(PeripheryPage), 
            new FrameworkPropertyMetadata(null, TaskManagerChanged));

        /// <summary>
        /// Идентификатор свойства IsEventsVisible
        /// </summary>
        public static readonly DependencyProperty IsEventsVisibleProperty = DependencyProperty.Register(
            "IsEventsVisible", 
            typeof(bool), 
            typeof(PeripheryPage), 
            new FrameworkPropertyMetadata(false));

        #endregion

        #region Fields

        /// <summary>
        /// Внешнии контрутс для страницы
        /// </summary>
        private UserControl _externalControl;

        /// <summary>
        /// Состояние секвенции перед запуском
        /// </summary>
        private string _initialState;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Конструктор формы
        /// </summary>
        private PeripheryPage()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Public Properties

		object IPeripheryPage.TaskManager
		{
			get { return TaskManager; }
		}

        /// <summary>
        /// Свойтсво TaskManager
        /// </summary>
        public TaskManager TaskManager
        {
            get
            {
                return (TaskManager)GetValue(TaskManagerProperty);
            }
            set
            {
                SetValue(TaskManagerProperty, value);
            }
        }

        /// <summary>
        /// Свойство IsEventsVisible
        /// </summary>
        public bool IsEventsVisible
        {
            get { return (bool)GetValue(IsEventsVisibleProperty); }
            set { SetValue(IsEventsVisibleProperty, value); }
        }

        #endregion

        #region Static Properties

        /// <summary>
        ///     Свойство возвращает экземпляр класса PeripheryPage(singleton)
        /// </summary>
        public static PeripheryPage Instance
        {
            get
            {
                // The instance is created lazily on first access. There is no locking, so this is
                // meant to be used from the UI thread only.
                return _instance ?? (_instance = new PeripheryPage());
            }
        }

        /// <summary>
        /// The external control is created once per page instance and bound to this page's
        /// properties. Callers therefore always get the same control until Reset.
        /// </summary>
        public FrameworkElement ExternalControl
        {
            get
            {
                if (_externalControl == null)
                {
                    _externalControl = new PeripheryPageExternalControl(this);
                    var binding = new Binding
                    {
                        Path = new PropertyPath(TaskManagerProperty),
                        Source = this
                    };
                    _externalControl.SetBinding(PeripheryPageExternalControl.TaskManagerProperty, binding);
                    // IsEventsVisible is two-way, so the external control can show or hide the
                    // events list on the page, and the page can do the same for the control.
                    binding = new Binding
                    {
                        Path = new PropertyPath(IsEventsVisibleProperty),
                        Source = this,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };
                    _externalControl.SetBinding(PeripheryPageExternalControl.IsEventsVisibleProperty, binding);

                }

                return _externalControl;
            }
        }
        #endregion

        #region IPanelPage Implementation

        public string CurrentHelpKey
        {
            get { return "Periphery"; }
        }
        /// <summary>
        /// Сбрасывает состояние объекта до состояния сразу после создания
        /// </summary>
        public void Reset()
        {
            // DataContext is cleared on the UI thread, while the singleton reference is dropped at
            // once. Instance can therefore return a new page before the old one has been detached.
            PanelThreadHelper.BeginInvoke(
                () =>
                {
                    DataContext = null;
                });
            _instance = null;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Обработчик изменения свойства TaskManager
        /// </summary>
        /// <param name="d">Объект в котором произошло изменение</param>
        /// <param name="e">Аргумент события</param>
        private static void TaskManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var page = d as PeripheryPage;
            if (page == null)
            {
                return;
            }

            // The tabs are rebuilt for the new TaskManager's plugin before an event is selected.
            page.UpdatePeripheryTabs();
            // The queue to the pool and the BeginInvoke back delay the selection until the
            // included components have loaded. A direct set here would run too early.
            PanelThreadHelper.QueueUserWorkItem(
                () =>
                {
                    //Дождаться загрузки включаемых компонент
                    PanelThreadHelper.BeginInvoke(
                        () =>
                        {
                            // A selection made meanwhile by the user or by PageLoaded is kept.
                            // This assumes TaskManager is not null by the time the callback runs.
                            if (page.EventsControl.SelectedItem == null)
                            {
                                page.EventsControl.SelectedItem = page.TaskManager.Events.FirstOrDefault();
                            }
                        });
                });
        }

        /// <summary>
        /// Обработчик события - загрузки страницы
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            // The tabs are rebuilt on every load, because the active profile or plugin may have
            // changed while the page was away.
            this.UpdatePeripheryTabs();
            if (TaskManager == null)
            {
                return;
            }

            // This snapshot is what PageUnloaded and the Start command compare against to detect
            // unsaved sequence edits. It is taken before the default event is added, so that event
            // also counts as a change.
            this._initialState = TaskManager.Serialize();
            // An empty sequence gets one blank event, so the events list always has something to
            // select.
            if (TaskManager.Events.Count == 0)
            {
                var e1 = new TaskEvent(); 
                TaskManager.Events.Add(e1);
                EventsControl.SelectedItem = e1;
            }
            if (EventsControl.SelectedItem == null)
            {
                EventsControl.SelectedItem = TaskManager.Events.FirstOrDefault();
            }
        }

        /// <summary>
        /// Обработка изменения активного плагина
        /// </summary>
        private void UpdatePeripheryTabs()
        {
            // Отключить привязку к старым экземплярам
            foreach (var tabItem in Tc.Items.OfType<TabItem>().Where(ti => !ReferenceEquals(ti, TiLog)))
            {
                tabItem.Content = null;
            }
            Tc.Items.Clear();

            // Подключить привязку к новым экземплярам
            var binding = new Binding("SelectedItem.Tag")
                              {
                                  Source = Tc
                              };
            ExternalControl.SetBinding(PeripheryPageExternalControl.PeripheryControlProperty, binding);
            var converter = new TitleForegroundConverter();

            // With no profile, or an instrument without periphery support, the tab control is left
            // empty, without even the log tab.
            if (ProfileManager.Instance.ActiveProfile == null)
            {
                return;
            }

            if (!(ProfileManager.Instance.ActiveProfile.Instrument is IPeripherySupport))
            {
                return;
            }

            // Without a TaskManager there is no plugin, so the tab control is left empty.
            if (TaskManager == null)
            {
                return;
            }

            var plugin = TaskManager.Plugin;
            if (plugin.Controls == null)
            {
                return;
            }

            foreach (var control in plugin.Controls)
            {
                var titleBinding = new Binding("Title")
                                       {
                                           Source = control, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                       };
                var titleTextBox = new TextBlock();
                titleTextBox.SetBinding(TextBlock.TextProperty, titleBinding);
                titleTextBox.SetBinding(
                    ForegroundProperty,
                    new Binding("TitleForeground")
                        {
                            Source = control, Converter = converter, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });

                var pluginControl = control as FrameworkElement;
                // WPF allows an element to have only one logical parent. A plugin control still
                // hosted by a previous ContentControl must be detached first, or assigning it
                // below would throw.
                if (pluginControl != null && pluginControl.Parent != null)
                {
                    ((ContentControl)pluginControl.Parent).Content = null;
                }

                var contentControl = new ContentControl { Content = control };
                var tabItem = new TabItem
                                  {
                                      DataContext = plugin, 
                                      Content = contentControl, 
                                      Tag = 
                                          new CommandsControl
                                              {
                                                  CommandsSource = control.Commands
                                              }
                                      , 
                                      Header = titleTextBox
                                  };

                // Приязка видимости и активности страницы
                var visibilityBinding = new Binding("Visibility") { Source = control };
                // The tab's visibility and selection follow the plugin control's own Visibility
                // and IsActive. Selection is two-way, so clicking a tab marks that control as
                // active.
                tabItem.SetBinding(VisibilityProperty, visibilityBinding);
                var isSelectedBinding = new Binding("IsActive")
                                            {
                                                Source = control, 
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, 
                                                Mode = BindingMode.TwoWay
                                            };
                tabItem.SetBinding(TabItem.IsSelectedProperty, isSelectedBinding);

                // Editing is allowed only with the RecentWorklists permission, and not while both
                // InformSequenceChanged and TaskManager.IsBusy are true.
                var multiBinding = new MultiBinding { Converter = new SequenceEnabledConverter() };
                multiBinding.Bindings.Add(
                    new Binding(
                        "InformSequenceChanged")
                        {
                            Source = Settings.Default
                        });
                multiBinding.Bindings.Add(new Binding("TaskManager.IsBusy") { Source = this });
                ((FrameworkElement)control).SetBinding(IsEnabledProperty, multiBinding);

                // The binding re-evaluates the permission whenever the active account changes. The
                // converter ignores the value and asks AccountManager directly.
                var permissionBinding = new Binding("ActiveAccount") { Source = AccountsFlagsHelper.Instance, Converter = new TaskManagerPermissionConverter() };
                contentControl.SetBinding(IsEnabledProperty, permissionBinding);

                Tc.Items.Add(tabItem);
            }

            // The log tab is always appended last, after the plugin tabs.
            Tc.Items.Add(TiLog);
            // A selection beyond the first tab survives, for example one made by an IsActive
            // binding. Otherwise the first tab is selected, which is the log tab when there are no
            // plugin controls.
            if (Tc.SelectedIndex > 0)
            {
                return;
            }

            Tc.SelectedIndex = 0;
        }

        private void EventSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Обработчик выгрузки страницы
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void PageUnloaded(object sender, RoutedEventArgs e)
        {
            if (TaskManager == null)
            {
                return;
            }

            // A change is detected by comparing serialized text. On Cancel, the snapshot taken
            // when the page loaded is restored.
            if (Settings.Default.InformSequenceChanged && this._initialState != TaskManager.Serialize())
            {
                ContentHostingService.Confirm(Properties.Resources.SequenceChangedSave, () => { }, () => TaskManager.Restore(_initialState), null);
            }
        }
        /// <summary>
        /// Execute StartSequence
        /// </summary>
        internal void ExecuteStartSequenceCommand()
        {
            // Before anything is checked, the snapshot is retaken and the settings are stored, so
            // the state being started becomes the new baseline.
            Action checkAndStart = () =>
            {
                _initialState = TaskManager.Serialize();
                EventsLogger.Info(this, "Нажали кнопку Старт Планировщика");
                StoreManager.StoreSettings(this, ProfileManager.Instance.ActiveProfile);
                // If no event is active, the events list is opened so the operator can enable one.
                if (TaskManager.Events.All(e => !e.IsActive))
                {
                    ContentHostingService.ShowMessage(Properties.Resources.PeripheryPageEx_NoActiveSeries, null);
                    IsEventsVisible = true;
                    return;
                }

                if (!TaskManager.CanExecute())
                {
                    ContentHostingService.ShowMessage(Properties.Resources.PeripheryPageEx_WrongSettings, null);
                    return;
                }

                // Samples without channels only need confirmation. Starting still goes ahead on
                // OK.
                if (!IsAllAnalysesHasChannels(TaskManager))
                {
                    ContentHostingService.Confirm(
                        Properties.Resources.PeripheryPageEx_SequenceContainsAnalysesWithoutChannels, 
                        StartSequence, 
                        null, 
                        null);
                    return;
                }

                StartSequence();
            };
            // Unsaved edits are confirmed first. OK continues with the checks, while Cancel rolls
            // back to the snapshot and does not start.
            if (Settings.Default.InformSequenceChanged && _initialState != TaskManager.Serialize())
            {
                ContentHostingService.Confirm(Properties.Resources.SequenceChanged, checkAndStart, () => TaskManager.Restore(_initialState), null);
            }
            else
            {
                checkAndStart();
            }
        }

        private void StartSequence()
        {
            // Сохранить состояние плагина
            var activeEvent = TaskManager.Events.FirstOrDefault(e => e.IsSelected);
            if (activeEvent != null)
            {
                activeEvent.PluginSettings = TaskManager.Plugin.GetState();
            }

            // If the manager is paused, this only resumes it and never starts it anew.
            if (TaskManager.IsPaused)
            {
                TaskManager.IsPaused = false;
                return;
            }

            // If the last cycle ended without the analysis ending, the operator chooses: OK waits
            // for that analysis to finish before starting, and Cancel starts without waiting.
            if (TaskManager.Instrument.Stage.Any(s => s == InstrumentStage.LastCycleEndedWithoutAnalysisEnd))
            {
                ContentHostingService.Confirm(
                    Properties.Resources.PeripheryPageExternalControl_CommandStartSequencesExecuted, 
                    () =>
                        {
                            TaskManager.WaitForAnalysisFinished = true;
                            TaskManager.Start(false);
                        }, 
                    () =>
                        {
                            TaskManager.WaitForAnalysisFinished = false;
                            TaskManager.Start(false);
                        }, 
                    null);
            }
            else
            {
                TaskManager.WaitForAnalysisFinished = false;
                TaskManager.Start(false);
            }
        }

        private static bool IsAllAnalysesHasChannels(TaskManager taskManager)
        {
            var msdSupport = taskManager.Instrument as IMsdSupport;
            // Every active sample must name channels, unless the instrument reports an MSD as
            // present. A sequence with no active samples passes.
            return taskManager.GetAllActiveSamples().ToArray().All(s => !string.IsNullOrEmpty(s.SampleInfo.Channels))
                   || msdSupport != null && msdSupport.IsMsdPresent;
        }

        private bool IsAllMethodsExists(TaskManager taskManager)
        {
            return taskManager.GetAllActiveSamples().All(s => !string.IsNullOrEmpty(s.SampleInfo.Method));
        }

        #endregion
    }

    /// <summary>
    /// Класс-конвертер для видимости вкладки "Секвенции"
    /// </summary>
    internal class TaskManagerPermissionConverter : ConverterBase<TaskManagerPermissionConverter>
    {
        #region Public Methods

        /// <summary>
        /// Конвертирует значение.
        /// </summary>
        /// <param name="value">Значение, произведённое в связывании источника.</param>
        /// <param name="targetType">Тип свойства назначения привязки.</param>
        /// <param name="parameter">Используемый параметр конвертера.</param>
        /// <param name="culture">Информация о языке и региональных параметрах, используемая в преобразователе.</param>
        /// <returns>
        /// Преобразованное значение.Если метод возвращает null, применяется допустимое значение null. Если метод возвращает <see cref="T:System.Windows.DependencyProperty"/>.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>, применяется значение свойства целевой зависимости.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value is ignored and only the permission of the current account decides.
            // The binding re-runs this when ActiveAccount changes.
            return AccountManager.Instance.CheckPermissions(Permissions.RecentWorklists);
        }
        #endregion
    }

    /// <summary>
    /// Класс-конвертер для видимости плагинов
    /// </summary>
    internal class PluginsVisibilityConverter : MultiConverterBase<PluginsVisibilityConverter>
    {
        #region Public Methods

        /// <summary>
        /// Конвертирует значение.
        /// </summary>
        /// <param name="values">Значения, произведённые исходной привязкой.</param>
        /// <param name="targetType">Тип привязки целевого свойства.</param>
        /// <param name="parameter">Используемый параметр конвертера.</param>
        /// <param name="culture">Информация о языке и региональных параметрах, используемая в преобразователе.</param>
        /// <returns>
        /// Преобразованное значение.Если метод возвращает null, применяется допустимое значение null. Если метод возвращает <see cref="T:System.Windows.DependencyProperty"/>.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>, применяется значение свойства целевой зависимости.
        /// </returns>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two values leaves the target unchanged.
            if (values.Length < 2)
            {
                return Binding.DoNothing;
            }

            bool booleanValue = values[0] is bool && (bool)values[0];
            // The element is shown when values[1] is a TaskEvent or values[0] is not true. A
            // non-bool values[0] counts as false.
            return values[1] is TaskEvent || !booleanValue ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion
    }

    /// <summary>
    /// Класс-конвертер для заголовкой вкладки"Плагины" и "Системные события"
    /// </summary>
    internal class PluginTitleConverter : MultiConverterBase<PluginTitleConverter>
    {
        #region Public Methods

        /// <summary>
        /// Конвертирует значение.
        /// </summary>
        /// <param name="values">Значения, произведённые исходной привязкой.</param>
        /// <param name="targetType">Тип привязки целевого свойства.</param>
        /// <param name="parameter">Используемый параметр конвертера.</param>
        /// <param name="culture">Информация о языке и региональных параметрах, используемая в преобразователе.</param>
        /// <returns>
        /// Преобразованное значение.Если метод возвращает null, применяется допустимое значение null. Если метод возвращает <see cref="T:System.Windows.DependencyProperty"/>.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>, применяется значение свойства целевой зависимости.
        /// </returns>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If a parameter of any value is given, only the second value is returned. Otherwise
            // both are joined, for example "A-B".
            if (values.Length < 2)
            {
                return null;
            }

            if (parameter != null)
            {
                return values[1];
            }

            return string.Format("{0}-{1}", values[0], values[1]);
        }
        #endregion
    }

    /// <summary>
    /// Конвертер цвета Заголовка от состояния плагина
    /// </summary>
    internal class TitleForegroundConverter : IValueConverter
    {
        #region Public Methods

        /// <summary>
        /// Конвертирует значение.
        /// </summary>
        /// <param name="value">Значение, произведённое в связывании источника.</param>
        /// <param name="targetType">Тип свойства назначения привязки.</param>
        /// <param name="parameter">Используемый параметр конвертера.</param>
        /// <param name="culture">Информация о языке и региональных параметрах, используемая в преобразователе.</param>
        /// <returns>
        /// Преобразованное значение.Если метод возвращает null, применяется допустимое значение null. Если метод возвращает <see cref="T:System.Windows.DependencyProperty"/>.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>, применяется значение свойства целевой зависимости.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null colour keeps the current Foreground instead of clearing it.
            return value ?? Binding.DoNothing;
        }

        /// <summary>
        /// Конвертация значения в источник. Преобразование выполняется только в режиме <see cref="F:System.Windows.Data.BindingMode.OneWayToSource"/> или <see cref="F:System.Windows.Data.BindingMode.TwoWay"/>.
        /// </summary>
        /// <param name="value">Значение, производимое целью привязки.</param>
        /// <param name="targetType">Тип преобразовываемого значения.</param>
        /// <param name="parameter">Используемый параметр конвертера.</param>
        /// <param name="culture">Информация о языке и региональных параметрах, используемая в преобразователе.</param>
        /// <returns>
        /// Преобразованное значение.Если метод возвращает null, применяется допустимое значение null. Если метод возвращает <see cref="T:System.Windows.DependencyProperty"/>.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>, применяется значение свойства целевой зависимости.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
        #endregion
    }

    /// <summary>
    /// Класс-конвертер для видимости вкладок
    /// </summary>
    internal class IntToVisibilityConverter : ConverterBase<IntToVisibilityConverter>
    {
        #region Public Methods

        /// <summary>
        /// Конвертирует значение.
        /// </summary>
        /// <param name="value">Значение, произведённое в связывании источника.</param>
        /// <param name="targetType">Тип свойства назначения привязки.</param>
        /// <param name="parameter">Используемый параметр конвертера.</param>
        /// <param name="culture">Информация о языке и региональных параметрах, используемая в преобразователе.</param>
        /// <returns>
        /// Преобразованное значение.Если метод возвращает null, применяется допустимое значение null. Если метод возвращает <see cref="T:System.Windows.DependencyProperty"/>.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>, применяется значение свойства целевой зависимости.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a positive int shows the element. Zero, negative numbers, null and other types
            // hide it.
            return value is int && (int)value > 0 ? Visibility.Visible : Visibility.Collapsed;
        }/// <summary>
         /// Конвертация значения в источник. Преобразование выполняется только в режиме <see cref="F:System.Windows.Data.BindingMode.OneWayToSource"/> или <see cref="F:System.Windows.Data.BindingMode.TwoWay"/>.
         /// </summary>
         /// <param name="value">Значение, производимое целью привязки.</param>
         /// <param name="targetType">Тип преобразовываемого значения.</param>
         /// <param name="parameter">Используемый параметр конвертера.</param>
         /// <param name="culture">Информация о языке и региональных параметрах, используемая в преобразователе.</param>
         /// <returns>
         /// Преобразованное значение.Если метод возвращает null, применяется допустимое значение null. Если метод возвращает <see cref="T:System.Windows.DependencyProperty"/>.
         /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>, применяется значение свойства целевой зависимости.
         /// </returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
        #endregion
    }

    /// <summary>
    /// Класс-конвертер для видимости вкладок
    /// </summary>
    internal class EventsVisibilityConverter : MultiConverterBase<EventsVisibilityConverter>
    {
        #region Public Methods

        /// <summary>
        /// Конвертирует значение.
        /// </summary>
        /// <param name="values">Значения, произведённые исходной привязкой.</param>
        /// <param name="targetType">Тип привязки целевого свойства.</param>
        /// <param name="parameter">Используемый параметр конвертера.</param>
        /// <param name="culture">Информация о языке и региональных параметрах, используемая в преобразователе.</param>
        /// <returns>
        /// Преобразованное значение.Если метод возвращает null, применяется допустимое значение null. Если метод возвращает <see cref="T:System.Windows.DependencyProperty"/>.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>, применяется значение свойства целевой зависимости.
        /// </returns>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Incomplete input defaults to Visible.
            if (values.Length < 2)
            {
                return Visibility.Visible;
            }

            // true.Equals is true only for a boxed true, so null and non-bool values count as
            // false.
            bool isDebug = true.Equals(values[0]);
            var count = values[1] is int ? System.Convert.ToInt32(values[1]) : 0;
            // The element is visible in debug mode, or when the count is greater than 1. With one
            // item or none it is hidden.
            return isDebug || count > 1 ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion
    }

    /// <summary>
    /// Класс-конвертер для активности Изменения вкладки "Секвенция" 
    /// от InformSequenceChanged && Rights
    /// </summary>
    internal class SequenceEnabledConverter : MultiConverterBase<SequenceEnabledConverter>
    {
        #region Public Methods

        /// <summary>
        /// Конвертирует значение.
        /// </summary>
        /// <param name="values">Значения, произведённые исходной привязкой.</param>
        /// <param name="targetType">Тип привязки целевого свойства.</param>
        /// <param name="parameter">Используемый параметр конвертера.</param>
        /// <param name="culture">Информация о языке и региональных параметрах, используемая в преобразователе.</param>
        /// <returns>
        /// Преобразованное значение.Если метод возвращает null, применяется допустимое значение null. Если метод возвращает <see cref="T:System.Windows.DependencyProperty"/>.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>, применяется значение свойства целевой зависимости.
        /// </returns>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Without the RecentWorklists permission, the plugin control is always disabled.
            if (!AccountManager.Instance.CheckPermissions(Permissions.RecentWorklists))
            {
                return false;
            }

            // The control is disabled only when both values are bools and both are true. Anything
            // else, including an unset value, leaves it enabled.
            return !(values[0] is bool) || !(bool)values[0] || !(values[1] is bool) || !(bool)values[1];
        }
        #endregion
    }
}
