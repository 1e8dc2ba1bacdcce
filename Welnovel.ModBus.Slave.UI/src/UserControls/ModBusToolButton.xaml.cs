/*
 * Tool button user control whose look and behaviour are set through dependency properties, so XAML
 * can bind a command, its parameter, brushes for the enabled and disabled icons, a disabled
 * background and the caption's visibility. The wrapper properties only get and set the stored
 * values, and clicks come from the inner Button element, whose Click event this control exposes
 * directly.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    /// <summary>
    ///     Логика взаимодействия для ModBusToolButton.xaml
    /// </summary>
    public partial class ModBusToolButton
    {
        /// <summary>
        /// The default is one AliceBlue brush created when the class loads; WPF shares a metadata
        /// default among all instances, so every button without its own value uses that same brush
        /// object.
        /// </summary>
        public static readonly DependencyProperty DisabledBackgroundProperty = 
            DependencyProperty.Register("DisabledBackground", typeof(Brush), 
                typeof(ModBusToolButton), new PropertyMetadata
                (new SolidColorBrush(Colors.AliceBlue)));

        public static readonly DependencyProperty CommandProperty = 
            DependencyProperty.Register("Command", typeof(ICommand), typeof(ModBusToolButton), 
                new PropertyMetadata(null));

        /// <summary>
        /// Both icon properties default to null, so a button has no brush for a state until one is
        /// set.
        /// </summary>
        public static readonly DependencyProperty EnabledIconProperty = 
            DependencyProperty.Register("EnabledIcon", typeof(Brush), typeof(ModBusToolButton), 
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = 
            DependencyProperty.Register("CommandParameter", typeof (object), typeof (ModBusToolButton),
                new PropertyMetadata(null));

        public static readonly DependencyProperty DisabledIconProperty = 
            DependencyProperty.Register("DisabledIcon", typeof(Brush), typeof(ModBusToolButton), 
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The caption is collapsed by default, taking no layout space, until a button sets
        /// Visible.
        /// </summary>
        public static readonly DependencyProperty TextVisibilityProperty = 
            DependencyProperty.Register("TextVisibility", typeof (Visibility), typeof (ModBusToolButton), 
                new PropertyMetadata(Visibility.Collapsed));

        public ModBusToolButton()
        {
            InitializeComponent();
        }

        public Brush DisabledBackground
        {
            get { return (Brush)GetValue(DisabledBackgroundProperty); }
            set { SetValue(DisabledBackgroundProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public Brush EnabledIcon
        {
            get { return (Brush)GetValue(EnabledIconProperty); }
            set { SetValue(EnabledIconProperty, value); }
        }

        public Brush DisabledIcon
        {
            get { return (Brush)GetValue(DisabledIconProperty); }
            set { SetValue(DisabledIconProperty, value); }
        }

        public Visibility TextVisibility
        {
            get { return (Visibility)GetValue(TextVisibilityProperty); }
            set { SetValue(TextVisibilityProperty, value); }
        }

        /// <summary>
        /// Handlers attach to the inner Button itself, so the sender they receive is that Button
        /// rather than this control, and removal detaches them from the same Button.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add
            {
                Button.Click += value;
            }
            remove
            {
                Button.Click -= value;
            }
        }
    }
}
