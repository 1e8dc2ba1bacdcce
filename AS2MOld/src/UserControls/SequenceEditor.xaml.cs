/*
 * Edits the list of analyses in Settings.Analyses as a plugin panel. The constructor builds Add
 * and Delete commands that Commands hands to the host. Both commands act on Settings and on the
 * selected item of the EdSequence element, so Settings must be set before they execute. A mode
 * combo box raises ModeSelectionChanged, which adds a mode to Settings.Modes when the user picks
 * the item tagged "CreateNew".
 */
namespace AS2MOld.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Welnovel.Panel.Periphery.Common;
    using Welnovel.Panel.Periphery.Common.Helpers;

    using static Welnovel.Panel.Periphery.Common.Helpers.AsOldMode;

    /// <summary>
    /// Логика взаимодействия для SequenceEditor.xaml
    /// </summary>
    public partial class SequenceEditor : UserControl, IPluginControl, ISettingsPluginControl
    {
        /// <summary>
        /// These are dependency properties with a null default that the host or bindings fill in,
        /// and the command handlers read Settings through the wrapper.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register(
            "Settings",
            typeof( Settings ),
            typeof( SequenceEditor ),
            new PropertyMetadata( default( Settings ) ) );

        public static readonly DependencyProperty MasterProperty = DependencyProperty.Register(
            "Master",
            typeof( IPeripheryPluginMaster ),
            typeof( SequenceEditor ),
            new PropertyMetadata( default( IPeripheryPluginMaster ) ) );

        public static readonly DependencyProperty EngineProperty = DependencyProperty.Register(
            "Engine",
            typeof( Engine ),
            typeof( SequenceEditor ),
            new PropertyMetadata( default( Engine ) ) );

        /// <summary>
        /// Параметры плагина.
        /// </summary>
        public Settings Settings
        {
            get => ( Settings )GetValue( SettingsProperty );
            set => SetValue( SettingsProperty, value );
        }

        /// <summary>
        /// Ссылка на ведущий объект.
        /// </summary>
        public IPeripheryPluginMaster Master
        {
            get => ( IPeripheryPluginMaster )GetValue( MasterProperty );
            set => SetValue( MasterProperty, value );
        }

        /// <summary>
        /// Исполнитель.
        /// </summary>
        public Engine Engine
        {
            get => ( Engine )GetValue( EngineProperty );
            set => SetValue( EngineProperty, value );
        }

        /// <summary>
        /// Инициализирует новый объект <see cref="SequenceEditor"/>.
        /// </summary>
        public SequenceEditor( )
        {
            // This runs before the commands are built, so resources declared in this control's
            // XAML are loaded before TryFindResource looks up the icons.
            InitializeComponent( );

            // TryFindResource returns null for a missing key, so an icon that is not found leaves
            // Icon or DisabledIcon null instead of failing.
            AddCommand = new PluginCommand(
                "Добавить анализ",
                AddCommandExecuted,
                AddCommandCanExecute)
                         {
                             Icon = TryFindResource( "SequenceAddIcon" ) as Brush,
                             DisabledIcon = TryFindResource( "SequenceAddDisabledIcon" ) as Brush
                         };

            DeleteCommand = new PluginCommand(
                "Удалить анализ",
                DeleteCommandExecuted,
                DeleteCommandCanExecute)
                            {
                                Icon = TryFindResource( "SequenceDeleteIcon" ) as Brush,
                                DisabledIcon = TryFindResource( "SequenceDeleteDisabledIcon" ) as Brush
                            };

        }

        private void DeleteCommandExecuted( object obj )
        {
            Settings.Analyses.Remove( EdSequence.SelectedItem as Analysis );
            // After the removal, the first remaining analysis is selected, or nothing when the
            // list is now empty.
            EdSequence.SelectedItem = ( Settings.Analyses.FirstOrDefault( ) as ISample );
       }

        private bool DeleteCommandCanExecute( object obj )
        {
            // The checks short-circuit left to right, so the null check on SelectedItem comes
            // before the casts. An analysis whose status is Sampling or Analysis cannot be
            // deleted, while a Paused or Finished one can.
            return
            EdSequence.SelectedItem != null &&
            Settings != null &&
            ( ( Analysis )EdSequence.SelectedItem ).Status != AnalysisStatus.Analysis &&
            !( ( ( Analysis )EdSequence.SelectedItem ).Status == AnalysisStatus.Sampling );

        }

        private void AddCommandExecuted( object obj )
        {
            var analysis = Settings.Analyses.AddNew( );
            // The new analysis is selected at once, so the selection follows the added item.
            EdSequence.SelectedItem = analysis;
        }

        private bool AddCommandCanExecute( object obj )
        {
            return Settings != null;
        }

        public PluginCommand AddCommand { get; private set; }

        public PluginCommand DeleteCommand { get; private set; }

        /// <inheritdoc />
        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                // Each enumeration yields the same two command instances built in the constructor,
                // with Add before Delete.
                yield return AddCommand;

                yield return DeleteCommand;
            }
        }

        /// <inheritdoc />
        public FrameworkElement Control => this;

        /// <inheritdoc />
        public string Title => "Анализы";

        private FrameworkElement _control;


        private IEnumerable<IPluginCommand> _commands;

        private Brush _titleForeground;

        /// <inheritdoc />
        public Brush TitleForeground => _titleForeground;

        private bool _isActive;

        /// <inheritdoc />
        public bool IsActive { get => _isActive; set => _isActive = value; }

        private void ModeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(!(sender is ComboBox sel))
                return;
            // Acting only while the drop-down is open ignores selection changes made in code.
            if(!sel.IsDropDownOpen)
                return;
            // This also stops re-entry: assigning the new AsOldMode below raises SelectionChanged
            // again, and that item is not a ComboBoxItem.
            if(!(sel.SelectedItem is ComboBoxItem curMode))
                return;
            if(!"CreateNew".Equals(curMode.Tag))
                return;

            // AddNewMode gives the mode a new braced GUID id and the name "Новый режим", or "Новый
            // режим (1)", "(2)" and so on when that name is taken. The new mode is then selected
            // in place of the CreateNew entry.
            var newMode = Settings.Modes.AddNewMode();
            sel.SelectedItem = newMode;
        }
    }
}
