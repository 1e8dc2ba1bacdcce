/*
 * Hosts the editing view for the ДАЖ-2М mode as a plugin panel. The host supplies Settings, Master
 * and Engine through dependency properties. The control shows under a fixed title and returns its
 * own instance as Control. Layout and bindings come from the XAML that InitializeComponent loads.
 */
namespace AS2MOld.UserControls
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Welnovel.Panel.Periphery.Common;

    using static Welnovel.Panel.Periphery.Common.Helpers.AsOldMode;

    /// <summary>
    /// Логика взаимодействия для ModeEditor.xaml
    /// </summary>
    public partial class ModeEditor : UserControl, IPluginControl, ISettingsPluginControl
    {
        /// <summary>
        /// Settings, Master and Engine are dependency properties with a null default, so the host
        /// or XAML bindings can set them and elements in the view can bind to them.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register(
            "Settings",
            typeof( Settings ),
            typeof( ModeEditor ),
            new PropertyMetadata( default( Settings ) ) );

        public static readonly DependencyProperty MasterProperty = DependencyProperty.Register(
            "Master",
            typeof( IPeripheryPluginMaster ),
            typeof( ModeEditor ),
            new PropertyMetadata( default( IPeripheryPluginMaster ) ) );

        public static readonly DependencyProperty EngineProperty = DependencyProperty.Register(
            "Engine",
            typeof( Engine ),
            typeof( ModeEditor ),
            new PropertyMetadata( default( Engine ) ) );

        /// <summary>
        /// Параметры плагина.
        /// </summary>
        public Settings Settings
        {
            // WPF bindings write through SetValue directly, so logic added to these wrappers would
            // not run for bound values.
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
        /// Исполнитель задач плагина.
        /// </summary>
        public Engine Engine
        {
            get => ( Engine )GetValue( EngineProperty );
            set => SetValue( EngineProperty, value );
        }

        public ModeEditor( )
        {
            // This must run first, because it builds the XAML content, and no element named in the
            // markup exists before it returns.
            InitializeComponent( );
        }

        /// <inheritdoc />
        public IEnumerable<IPluginCommand> Commands => _commands;

        /// <inheritdoc />
        public FrameworkElement Control => this;

        /// <inheritdoc />
        public string Title => "Режим ДАЖ-2М";

        private IEnumerable<IPluginCommand> _commands;

        private Brush _titleForeground;

        /// <inheritdoc />
        public Brush TitleForeground => _titleForeground;

        /// <summary>
        /// IsActive only stores the flag: setting it raises no change notification and starts
        /// nothing in this control.
        /// </summary>
        private bool _isActive;

        /// <inheritdoc />
        public bool IsActive { get => _isActive; set => _isActive = value; }
    }
}
