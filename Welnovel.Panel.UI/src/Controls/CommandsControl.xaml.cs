/*
 * Code-behind for a control that exposes a bindable sequence of commands for its markup to
 * present.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Welnovel.Panel.UI.Controls
{
    public partial class CommandsControl
    {
        /// <summary>
        /// The default is null. The getter casts the stored value, so the getter returns null until
        /// a sequence is set or bound.
        /// </summary>
        public static readonly DependencyProperty CommandsSourceProperty =
            DependencyProperty.Register("CommandsSource", typeof (IEnumerable<ICommand>), typeof (CommandsControl),
                                        new PropertyMetadata(null));

        public IEnumerable<ICommand> CommandsSource
        {
            get { return (IEnumerable<ICommand>) GetValue(CommandsSourceProperty); }
            set { SetValue(CommandsSourceProperty, value); }
        }

        public CommandsControl()
        {
            InitializeComponent();
        }
    }
}
