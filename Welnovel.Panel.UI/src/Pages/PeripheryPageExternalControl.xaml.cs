/*
 * Runs the command handlers for a task manager's list of events: add, remove, start, pause, stop,
 * save, save as and load. The TaskManager dependency property is the shared state that every
 * CanExecute handler reads, and most handlers disable themselves or return early when it is null.
 * Start is handed to the page given to the constructor. Stop asks for confirmation and may ask a
 * second time before stopping, on a worker thread, each start channel still in analysis. Save As
 * and Load share one file dialog helper and log any exception instead of letting it escape. Two
 * converters at the end support the pause button's visibility and Visibility-to-bool bindings.
 */
namespace Welnovel.Panel.UI.Pages {
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Welnovel.Converter.Logger;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives;
    using Microsoft.Win32;
    using Profile;
    using Properties;
    using TaskManager;
    using Welnovel.Panel.Common;
    using Welnovel.Panel.Common.Primitives.Helpers;
    using UI.Common;
    using UI.Common.Controls;
    using UI.Common.Helpers;
    using UI.ExtControls.Common;
    using Auditing; using Globals.Commands;

    public partial class PeripheryPageExternalControl : UserControl {
        /// <summary>
        /// Page whose ExecuteStartSequenceCommand runs the Start command; it is set once, in the
        /// constructor.
        /// </summary>
        private readonly PeripheryPage _page;

        public PeripheryPageExternalControl(PeripheryPage page) {
            _page = page;

            InitializeComponent();
        }

        public static readonly DependencyProperty PeripheryControlProperty =
            DependencyProperty.Register("PeripheryControl", typeof (UserControl), typeof (PeripheryPageExternalControl),
                new PropertyMetadata(null));

        public UserControl PeripheryControl {
            get { return (UserControl)GetValue(PeripheryControlProperty); }
            set { SetValue(PeripheryControlProperty, value); }
        }

        #region Task Manager control

        #region Commands

        #region Command New

        private void CommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = TaskManager != null;
        }

        /// <summary>
        /// The new event takes the PluginSettings value of the last event in the list, so a new row
        /// starts with the previous row's plugin settings; with an empty list it gets null.
        /// </summary>
        private void CommandAddExecuted(object sender, ExecutedRoutedEventArgs e) {
            var taskManager = TaskManager;
            if (taskManager == null) {
                return;
            }

            var ev = taskManager.Events.LastOrDefault();

            var taskEvent = new TaskEvent {
                PluginSettings = ev == null
                        ? null
                        : ev.PluginSettings
            };

            taskManager.Events.Add(taskEvent);
        }

        #endregion

        #region Command Remove

        /// <summary>
        /// Enabled only when there are at least two events and no selected event is processing, so
        /// a single remaining event cannot be removed; for example, three events with one selected
        /// and processing leaves the command disabled.
        /// </summary>
        private void ComamndRemoveCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            var taskManager = TaskManager;
            e.CanExecute = 
                taskManager != null
                && taskManager.Events.Count > 1
                && !taskManager.Events.Any(ev => ev.IsSelected && ev.Status == EventStatus.Processing);
        }

        /// <summary>
        /// Only selected events that are not processing are removed; the filtered set is copied to
        /// an array first so that Events is not changed while it is being enumerated.
        /// </summary>
        private void CommandRemoveExecuted(object sender, ExecutedRoutedEventArgs e) {
            var taskManager = TaskManager;
            if (taskManager == null) {
                return;
            }

            // Исключить в особенности выполняющиеся задачи
            foreach (var ev in taskManager.Events
                .Where(ev => ev.IsSelected && ev.Status != EventStatus.Processing)
                .ToArray()) {
                taskManager.Events.Remove(ev);
            }
        }

        #endregion

        #region Command Start

        /// <summary>
        /// Enabled when the manager is idle, and also while it is busy but paused.
        /// </summary>
        private void CommandStartSequencesCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = TaskManager != null && (!TaskManager.IsBusy || TaskManager.IsPaused);
        }

        private void CommandStartSequencesExecuted(object sender, ExecutedRoutedEventArgs ex) {
            _page.ExecuteStartSequenceCommand();
        }

        #endregion

        #region Command Stop

        private void CommandStopSequencesCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = TaskManager != null && TaskManager.IsBusy;
        }

        /// <summary>
        /// Stop is confirmed first; the second confirmation about analysis is offered only inside
        /// the first callback, after TaskManager.Stop has run.
        /// </summary>
        private void CommandStopSequencesExecuted(object sender, ExecutedRoutedEventArgs e) {
            EventsLogger.Info(this, "Нажали кнопку Стоп Планировщика");
            ContentHostingService.Confirm(Properties.Resources.PeripheryPageExternalControl_CommandStopConfirmation, () => {
                TaskManager.Stop();

                // Проверка на условие остановки анализа.
                if (TaskManager.Instrument.Stage.Any(s => s == InstrumentStage.Analysis)
                    && TaskManager.Instrument is IPeripherySupport
                    && ((IPeripherySupport)TaskManager.Instrument).CanStopSequenceWithoutStopAnalysis) {
                    // Спрашиваем и останавливаем иструмент.
                    ContentHostingService.Confirm(Properties.Resources.PeripheryPageExternalControl_StopAnalysis, () => {
                        // The manager is read here, on the UI thread, because GetValue on a
                        // dependency property must be called from the dispatcher thread, and the
                        // worker lambda uses only this local.
                        var taskManager = TaskManager;
                        PanelThreadHelper.QueueUserWorkItem(() => {
                            // Every start channel in analysis is stopped (channels are numbered from 1).
                            var instrument = (IMultipleStartInstrument)taskManager.Instrument;
                            // Stage is indexed from zero, so it is read at channel - 1; for
                            // example, with two channels and only Stage[1] in Analysis, only
                            // channel 2 is stopped.
                            for (var channel = 1; channel <= instrument.StartChannelsCount; channel++)
                                if (taskManager.Instrument.Stage[channel - 1] == InstrumentStage.Analysis)
                                    instrument.Stop(channel);
                        });
                    });
                }
            });
        }

        /// <summary>
        /// Pause is available only during a run that is not already paused, the reverse of Start's
        /// paused case.
        /// </summary>
        private void CommandPauseCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = TaskManager != null && TaskManager.IsBusy && !TaskManager.IsPaused;
        }

        private void CommandPauseExecuted(object sender, ExecutedRoutedEventArgs e) {
            // Only the flag is set, with no confirmation or logging, unlike Stop.
            TaskManager.IsPaused = true;
        }

        #endregion
        #endregion

        /// <summary>
        /// Registered with no change callback; the commands react to a new manager only through
        /// their CanExecute handlers.
        /// </summary>
        public static readonly DependencyProperty TaskManagerProperty =
            DependencyProperty.Register("TaskManager", typeof (TaskManager), typeof (PeripheryPageExternalControl), new PropertyMetadata(null));

        public TaskManager TaskManager {
            get { return (TaskManager) GetValue(TaskManagerProperty); }
            set { SetValue(TaskManagerProperty, value); }
        }

        // Свойство дополнительно нужно для возможности задания из XAML разметки.
        public static readonly DependencyProperty IsEventsVisibleProperty =
            DependencyProperty.Register("IsEventsVisible", typeof (bool), typeof (PeripheryPageExternalControl),
                new FrameworkPropertyMetadata(false));

        public bool IsEventsVisible {
            get { return (bool) GetValue(IsEventsVisibleProperty); }
            set { SetValue(IsEventsVisibleProperty, value); }
        }

        #region Command Save

        private void CommandSaveCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        private void CommandSaveExecuted(object sender, ExecutedRoutedEventArgs e) {
            // Stores this control's settings into the currently active profile.
            StoreManager.StoreSettings(this, ProfileManager.Instance.ActiveProfile);
        }

        #endregion

        #region Command Save As

        private void CommandSaveAsCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// Flow: show the dialog, then serialize the plan, record an audit entry and overwrite the
        /// file; a cancelled dialog or an empty name ends the command without writing anything.
        /// </summary>
        private void CommandSaveAsExecuted(object sender, ExecutedRoutedEventArgs e) {
            try {
                var dialog = new SaveFileDialog();
                if (!ShowFileDialog(dialog))
                    return;

                var filename = dialog.FileName;
                if (string.IsNullOrEmpty(filename))
                    return;

                // Do saving
                var planInXmlFormat = TaskManager.Serialize();

                // Existence is checked before writing, because once the file is written it always
                // exists; an overwrite is audited as Changed and a new file as Added.
                if (File.Exists(filename))
                    TaskManagerAudit.Changed(Properties.Resources.SavePlanLog, filename);
                else
                    TaskManagerAudit.Added(Properties.Resources.SavePlanLog, filename);

                // FileMode.Create truncates any existing file, and FileShare.Read lets other
                // readers open it during the write; Encoding.UTF8.GetBytes adds no byte order
                // mark.
                using (var fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read)) {
                    var bytes = Encoding.UTF8.GetBytes(planInXmlFormat);
                    fs.Write(bytes, 0, bytes.Length);
                }
            } catch (Exception ex) {
                EventsLogger.Error(this, ex, "{AB87E74E-FFE7-4C2D-B0C3-451E54F74044}");
            }
        }

        #endregion

        #region Command Load

        /// <summary>
        /// Loading is blocked while a run is busy, so the plan is not replaced during execution.
        /// </summary>
        private void CommandLoadCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = TaskManager != null && !TaskManager.IsBusy;
        }

        /// <summary>
        /// After a successful load, the first event is marked selected and made the selection of
        /// the page's events list; an empty plan leaves the selection as it was.
        /// </summary>
        private void CommandLoadExecuted(object sender, ExecutedRoutedEventArgs e) {
            try {
                var dialog = new OpenFileDialog();
                if (!ShowFileDialog(dialog))
                    return;

                var filename = dialog.FileName;
                if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
                    return;

                // Do loading
                TaskManagerAudit.Start(Properties.Resources.LoadPlanLog, filename);
                TaskManager.Load(filename);

                var ev = TaskManager.Events.FirstOrDefault();
                if (ev == null)
                    return;

                ev.IsSelected = true;
                PeripheryPage.Instance.EventsControl.SelectedItem = ev;
            } catch (Exception ex) {
                EventsLogger.Error(this, ex, "{99D46473-8C6B-403F-A6A6-798EA2D703D1}");
            }
        }
        #endregion

        private const string TaskManagerExtension = ".tmr";

        /// <summary>
        /// Gives either dialog the .tmr default and filter, shows it owned by the main window and
        /// turns the nullable result into a plain bool, so cancel and null both give false.
        /// </summary>
        private static bool ShowFileDialog(FileDialog dialog) {

            dialog.DefaultExt = TaskManagerExtension;
            // With the constant this yields a two-entry filter: *.tmr files first, then *.*.
            dialog.Filter = string.Format("TaskManager files files (*{0})|*{0}|All files (*.*)|*.*", TaskManagerExtension);

            return dialog.ShowDialog(PanelMainWindowHelper.MainWindow).GetValueOrDefault();
        }

        #endregion
    }
    #region Converters

    /// <summary>
    /// Returns Visible only when values[1] is true and values[0] is false; a non-bool counts as
    /// false, so [false, true] gives Visible while [true, true] or [null, true] give Collapsed.
    /// CommandInvalidator.Raise is called on every conversion.
    /// </summary>
    class PauseButtonVisibilityConverter : MultiConverterBase<PauseButtonVisibilityConverter> {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            CommandInvalidator.Raise();
            var visible = values[0] is bool && (bool)values[0];
            return values[1] is bool && (bool)values[1] && !visible
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// The binding is one-way in effect: both sources are left unchanged.
        /// </summary>
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            return new object[] {
                Binding.DoNothing,
                Binding.DoNothing
            };
        }
    }

    class VisibilityToBoolConverter : ConverterBase<VisibilityToBoolConverter> {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Hidden and Collapsed both map to false, and ConvertBack maps false to Collapsed, so
            // a Hidden value does not survive a round trip.
            return value is Visibility && ((Visibility) value) == Visibility.Visible;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return value is bool && ((bool) value)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
    }
    #endregion
}
