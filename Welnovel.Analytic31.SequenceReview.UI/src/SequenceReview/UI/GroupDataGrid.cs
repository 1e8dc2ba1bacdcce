/*
 * A DataGrid that stores a GroupBehavior dependency property, OnlyOneExpanded unless set; nothing
 * in this class reads the value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.SequenceReview.UI
{
    public class GroupDataGrid : DataGrid
    {
		public GroupDataGrid()
		{
		}

        public static readonly DependencyProperty GroupBehaviorProperty =
		    DependencyProperty.Register("GroupBehavior", typeof(ExpanderBehavior), typeof(GroupDataGrid),
		        new PropertyMetadata(ExpanderBehavior.OnlyOneExpanded));

        public ExpanderBehavior GroupBehavior
        {
            get { return (ExpanderBehavior)GetValue(GroupBehaviorProperty); }
            set { SetValue(GroupBehaviorProperty, value); }
        }
    }
}
