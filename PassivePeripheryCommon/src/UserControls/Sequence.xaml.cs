/*
 * Displays the analysis list of a PassivePeripherySettings object and publishes add and delete
 * commands for the host through the plugin-control interfaces. Its settings, plugin, title and
 * title brush are held in dependency properties for binding. The constructor builds the XAML tree
 * first, since the commands look up their icons as resources and the delete check depends on the
 * EdSequence grid. After any add or removal the Analyses collection sets Number on all entries to
 * 1 through Count.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Ui;
using PassivePeripheryCommon.Properties;

namespace PassivePeripheryCommon.UserControls
{
    /// <summary>
    /// Последовательность анализов
    /// </summary>
    public partial class Sequence : INotifyPropertyChanged, IPassivePluginControl, IPluginControl
    {
        /// <summary>
        /// Taken from resources once, at first use of the type, in the culture current then; it
        /// serves as the default title.
        /// </summary>
        private static readonly string ControlTitle = Properties.Resources.Sequence_ControlTitle;

        /// <summary>
        /// Настройки методик
        /// </summary>
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings",
            typeof (PassivePeripherySettings), typeof (Sequence), new PropertyMetadata(null));

        /// <summary>
        /// Плагин
        /// </summary>
        public static readonly DependencyProperty MasterProperty = DependencyProperty.Register("Master",
            typeof (IPeripheryPluginMaster), typeof (Sequence), new PropertyMetadata(null));

        /// <summary>
        /// Заголовок
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof (string),
            typeof (Sequence), new PropertyMetadata(ControlTitle));

        /// <summary>
        /// Цвет фона заголовка
        /// </summary>
        public static readonly DependencyProperty TitleForegroundProperty = DependencyProperty.Register(
            "TitleForeground", typeof (Brush), typeof (Sequence),
            new PropertyMetadata(Brushes.Black));
        
        /// <summary>
        /// Настройки
        /// </summary>
        public PassivePeripherySettings Settings
        {
            get { return (PassivePeripherySettings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        /// <summary>
        /// Плагин
        /// </summary>
        public IPeripheryPluginMaster Master
        {
            get { return (IPeripheryPluginMaster)GetValue(MasterProperty); }
            set { SetValue(MasterProperty, value); }
        }
        
        /// <summary>
        /// Создание экземпляра класса
        /// </summary>
        public Sequence()
        {
            // Runs before the commands are created so resource lookups find the control's XAML
            // resources and the EdSequence field is already set.
            InitializeComponent();

            // Missing icon keys or non-Brush resources leave Icon or DisabledIcon null instead of
            // failing.
            AddCommand = new PluginCommand
            {
                Text = Properties.Resources.Sequence_AddAnalysis,
                CanExecuteHandler = AddCommandCanExecute,
                ExecuteHandler = AddCommandExecuted,
                Icon = TryFindResource("SequenceAddIcon") as Brush,
                DisabledIcon =
                    TryFindResource("SequenceAddDisabledIcon") as Brush
            };

            DeleteCommand = new PluginCommand
            {
                Text = Properties.Resources.Sequence_DeleteAnalysis,
                CanExecuteHandler = DeleteCommandCanExecute,
                ExecuteHandler = DeleteCommandExecuted,
                Icon =
                    TryFindResource("SequenceDeleteIcon") as Brush,
                DisabledIcon =
                    TryFindResource("SequenceDeleteDisabledIcon") as Brush
            };
        }

        /// <summary>
        /// Порядковый номер вкладки
        /// </summary>
        public int Value { get { return 5; } }

        /// <summary>
        /// Список команд плагина
        /// </summary>
        public IEnumerable<IPluginCommand> Commands
        {
            // Lazily yields the same two command objects on each enumeration, in add-then-delete
            // order.
            get
            {
                yield return AddCommand;
                yield return DeleteCommand;
            }
        }

        /// <summary>
        /// Собственное представление
        /// </summary>
        public FrameworkElement Control { get { return this; } }

        /// <summary>
        /// Заголовок плагина
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        
        /// <summary>
        /// Цвет фона заголовка
        /// </summary>
        public Brush TitleForeground
        {
            get { return (Brush)GetValue(TitleForegroundProperty); }
            set { SetValue(TitleForegroundProperty, value); }
        }

        /// <summary>
        /// Возвращает true, если плагин активен
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Команда добавления анализа
        /// </summary>
        public PluginCommand AddCommand { get; private set; }

        /// <summary>
        /// Команда удаления анализа
        /// </summary>
        public PluginCommand DeleteCommand { get; private set; }
        
        private bool AddCommandCanExecute(object parameter)
        {
            return true;
        }

        private void AddCommandExecuted(object parameter)
        {
            // Returns silently while no settings or collection has been assigned.
            if (Settings == null || Settings.Analyses == null)
                return;

            // The new entry is an XML copy of the last one, or a fresh Analysis when the list is
            // empty; with two existing entries it is numbered 3.
            Settings.Analyses.AddNew();
        }

        private bool DeleteCommandCanExecute(object parameter)
        {
            // WPF calls this on each requery suggestion, so it follows the current grid selection.
            // The casts require the selected row to be an Analysis. Deletion is refused only while
            // the status is Analysis or Paused, and an entry with IsActive false reports
            // NotActive, so it can be deleted.
            return EdSequence.SelectedItem != null
                   && ((Analysis)EdSequence.SelectedItem).Status != AnalysisStatus.Analysis
                   && ((Analysis)EdSequence.SelectedItem).Status != AnalysisStatus.Paused;
        }

        private void DeleteCommandExecuted(object parameter)
        {
            if (Settings == null || Settings.Analyses == null)
                return;
            // The as-cast turns a non-Analysis selection into null, which removes nothing. After a
            // removal the entries left are renumbered, e.g. 1, 2, 3 minus the first becomes 1, 2.
            Settings.Analyses.Remove(EdSequence.SelectedItem as Analysis);
        }

        #region object Members
        /// <summary>
        /// Событие, возникающее при изменении свойства объекта
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Метод, инициирующий событие, <see cref="PropertyChanged"/>.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps the delegate from turning null between the check and the
            // invocation if a handler unsubscribes.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
