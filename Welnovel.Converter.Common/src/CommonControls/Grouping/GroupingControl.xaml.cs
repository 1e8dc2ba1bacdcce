/*
 * A user control that turns a bound chromatogram collection into a GroupingProcessor and reports
 * which grouping rule is selected in its tree view TvGroups. Setting Chromatograms builds a new
 * processor and selects the first rule in the tree. A user's selection in the tree goes through
 * the same RaiseSelectionChanged path, which updates SelectedRule before raising SelectionChanged.
 * When the tree loads, the stored SelectedRule is selected again without raising the event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
	/// <summary>
	///		Interaction logic for GroupingControl.
	/// </summary>
	public partial class GroupingControl : UserControl
	{
		public static readonly DependencyProperty ChromatogramsProperty =
				DependencyProperty.Register("Chromatograms", typeof(ObservableCollection<ChromatogramBase>),
				typeof(GroupingControl), new FrameworkPropertyMetadata(null,
				                                                       ChromatogramsChanged));

		public static readonly DependencyProperty GroupingProcessorProperty =
			DependencyProperty.Register("GroupingProcessor", typeof (GroupingProcessor), typeof (GroupingControl));

		public static readonly DependencyProperty SelectedRuleProperty =
			DependencyProperty.Register("SelectedRule", typeof (IGroupingRule), typeof (GroupingControl));

		public GroupingControl()
		{
			InitializeComponent();
		}

		public ObservableCollection<ChromatogramBase> Chromatograms
		{
			get { return (ObservableCollection<ChromatogramBase>)GetValue(ChromatogramsProperty); }
			set { SetValue(ChromatogramsProperty, value); }
		}

		public GroupingProcessor GroupingProcessor
		{
			get { return (GroupingProcessor) GetValue( GroupingProcessorProperty ); }
			set { SetValue( GroupingProcessorProperty, value ); }
		}

		public IGroupingRule SelectedRule
		{
			get { return (IGroupingRule) GetValue( SelectedRuleProperty ); }
			set { SetValue( SelectedRuleProperty, value ); }
		}

		private static void ChromatogramsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var ctrl = d as GroupingControl;
			if (ctrl == null)
				return;

			// A value that is not an ObservableCollection of chromatograms, including null, is
			// passed on as null.
			ctrl.GroupingProcessor = new GroupingProcessor(e.NewValue as ObservableCollection<ChromatogramBase>);

			IGroupingRule selectedRule = ctrl.TvGroups.Items.OfType< IGroupingRule >().FirstOrDefault();
			if (selectedRule == null)
				return;

			ctrl.RaiseSelectionChanged( selectedRule );
		}

		public event Action< GroupingControl, IGroupingRule > SelectionChanged;

		protected virtual void RaiseSelectionChanged(IGroupingRule rule)
		{
			// Set before the event so that handlers reading SelectedRule already see the new rule.
			SelectedRule = rule;

			Action< GroupingControl, IGroupingRule > handler = SelectionChanged;
			if (handler != null)
				handler( this, rule );
		}

		private void TreeSelectionChanged( object sender, RoutedPropertyChangedEventArgs< object > e )
		{
			RaiseSelectionChanged( e.NewValue as IGroupingRule );
		}

		private void TvGroupsLoaded( object sender, RoutedEventArgs e )
		{
			// The handler is unhooked while the stored rule is reselected, so the programmatic
			// selection raises no SelectionChanged. The finally block re-hooks it even on early
			// return, and removing it first keeps it from being attached twice.
			TvGroups.SelectedItemChanged -= TreeSelectionChanged;

			try
			{
				// ContainerFromItem only finds containers for the tree's own top-level items. A
				// null rule or one below the top level therefore yields null, and nothing is
				// selected.
				var treeItem = TvGroups.ItemContainerGenerator.ContainerFromItem( SelectedRule ) as TreeViewItem;
				if (treeItem == null)
					return;

				treeItem.IsSelected = true;
			}
			finally
			{
				TvGroups.SelectedItemChanged += TreeSelectionChanged;
			}
		}
	}
}
