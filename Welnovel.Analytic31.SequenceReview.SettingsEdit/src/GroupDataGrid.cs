using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.SequenceReview.SettingsEdit
{
    /// <summary>
    /// Задает поведение экспандеров в гриде.
    /// </summary>
    public class GroupDataGrid : DataGrid
    {
        /// <summary>
        /// Задает или задает поведение экспандеров в гриде.
        /// </summary>
        public ExpanderBehavior GroupBehavior
        {
            // Defaults to OnlyOneExpanded. This property is stored on the grid, and nothing shown
            // here passes it on to the expanders. They react only to the attached ExpanderBehavior
            // property.
            get { return (ExpanderBehavior)GetValue(GroupBehaviorProperty); }
            set { SetValue(GroupBehaviorProperty, value); }
        }

        /// <summary>
        /// Поведение по умолчанию, только один экспандер может быть раскрыт.
        /// </summary>
        public static readonly DependencyProperty GroupBehaviorProperty =
            DependencyProperty.Register("GroupBehavior", typeof(ExpanderBehavior), typeof(GroupDataGrid), new PropertyMetadata(ExpanderBehavior.OnlyOneExpanded));
    }
}
