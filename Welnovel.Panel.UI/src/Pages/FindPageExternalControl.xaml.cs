/*
 * Holds the four commands that FindPage assigns when it builds this control: apply, cancel,
 * refresh and the select toggle. Each is stored in a registered ICommand dependency property,
 * which makes it a valid binding target; the code here holds no other logic.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Welnovel.Panel.UI.Pages
{
    public partial class FindPageExternalControl
    {
        public FindPageExternalControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// A CLR wrapper over CommandOkProperty. The value lives in the dependency property store
        /// rather than a field, and the other three properties follow the same pattern.
        /// </summary>
        public ICommand CommandOk
        {
            get { return (ICommand)GetValue(CommandOkProperty); }
            set { SetValue(CommandOkProperty, value); }
        }

        public ICommand CommandCancel
        {
            get { return (ICommand)GetValue(CommandCancelProperty); }
            set { SetValue(CommandCancelProperty, value); }
        }

        public ICommand CommandRefresh
        {
            get { return (ICommand)GetValue(CommandRefreshProperty); }
            set { SetValue(CommandRefreshProperty, value); }
        }

        public ICommand CommandDeselectAll
        {
            get { return (ICommand)GetValue(CommandDeselectAllProperty); }
            set { SetValue(CommandDeselectAllProperty, value); }
        }

        /// <summary>
        /// Registered with a null default, so each command reads null until it is assigned.
        /// </summary>
        public static readonly DependencyProperty CommandOkProperty =
            DependencyProperty.Register("CommandOk", typeof(ICommand),
            typeof(FindPageExternalControl), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandCancelProperty =
            DependencyProperty.Register("CommandCancel", typeof(ICommand),
            typeof(FindPageExternalControl), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandRefreshProperty =
            DependencyProperty.Register("CommandRefresh", typeof(ICommand),
            typeof(FindPageExternalControl), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandDeselectAllProperty =
            DependencyProperty.Register("CommandDeselectAll", typeof(ICommand),
            typeof(FindPageExternalControl), new PropertyMetadata(null));
    }
}
