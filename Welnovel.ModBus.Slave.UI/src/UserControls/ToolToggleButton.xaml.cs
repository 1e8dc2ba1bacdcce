/*
 * Toggle button user control carrying icon brushes for its normal and checked states, a checked
 * flag and a lock mode. Setting IsLocked to true binds the inner Button's hit testing to the
 * inverse of that Button's own IsChecked, so once checked it ignores the mouse and cannot be
 * unchecked by clicking; setting it to false removes that binding.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    /// <summary>
    /// Логика взаимодействия для ToolToggleButton.xaml
    /// </summary>
    public partial class ToolToggleButton
    {
        /// <summary>
        /// Defaults come from the shared frozen Brushes set: green for EnabledIcon, red for
        /// IsCheckedIcon.
        /// </summary>
        public static readonly DependencyProperty EnabledIconProperty = 
            DependencyProperty.Register("EnabledIcon", typeof (Brush), typeof (ToolToggleButton),
                                        new PropertyMetadata(Brushes.Green));

        public static readonly DependencyProperty IsCheckedIconProperty = 
            DependencyProperty.Register("IsCheckedIcon", typeof (Brush), typeof (ToolToggleButton),
                                        new PropertyMetadata(Brushes.Red));

        public static readonly DependencyProperty IsCheckedProperty = 
            DependencyProperty.Register("IsChecked", typeof (bool), typeof (ToolToggleButton), 
                new PropertyMetadata(false));

        /// <summary>
        /// Only IsLocked has a change callback; the other properties just hold values.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty = 
            DependencyProperty.Register("IsLocked", typeof(bool), typeof(ToolToggleButton), new FrameworkPropertyMetadata(false, LockedChanged));

        public ToolToggleButton()
        {
            InitializeComponent();
        }

        public Brush EnabledIcon
        {
            get { return (Brush) GetValue(EnabledIconProperty); }
            set { SetValue(EnabledIconProperty, value); }
        }

        public Brush IsCheckedIcon
        {
            get { return (Brush) GetValue(IsCheckedIconProperty); }
            set { SetValue(IsCheckedIconProperty, value); }
        }

        public bool IsChecked
        {
            get { return (bool) GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        private static void LockedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as ToolToggleButton;
            if (obj == null)
            {
                return;
            }

            // A non-bool new value counts as unlocked. While locked, IsChecked true becomes
            // IsHitTestVisible false, so clicks pass through; false becomes true, so the button
            // can still be checked; null also yields false.
            if (e.NewValue is bool && (bool) e.NewValue)
            {
                var binding = new Binding("IsChecked")
                                       {
                                           RelativeSource = RelativeSource.Self,
                                           Converter = new InverseConverter()
                                       };
               obj.Button.SetBinding(IsHitTestVisibleProperty, binding);
            }
            else
            {
                // Clearing the binding drops the local value, so hit testing returns to whatever
                // style or default value applies.
                BindingOperations.ClearBinding(obj.Button, IsHitTestVisibleProperty);
            }

            
        }

        public bool IsLocked
        {
            get { return (bool) GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }
    }
}
