/*
 * Code-behind for a grid that edits classic or ignore-segment rules through the
 * IClassicRulesViewModel in its dependency property. The add, remove and reset buttons and the
 * Delete command forward to that view model. After a removal, focus returns to the column that was
 * current. IsIgnoreSegment only controls whether the scanNumber element is shown.
 */
using System.Windows;
using System.Windows.Input;
using Welnovel.A4MSD.ChannelBuilder.UI.Classes;
using Welnovel.A4MSD.UI.Classes;

namespace Welnovel.A4MSD.ChannelBuilder.UI.RulesUserControls
{
    public partial class ClassicRulesGrid
    {
        bool _isIgnoreSegment;
        public static readonly DependencyProperty RulesViewModelProperty = DependencyProperty.Register("RulesViewModel", typeof(IClassicRulesViewModel), typeof(ClassicRulesGrid), new PropertyMetadata(null));
        public ClassicRulesGrid()
        {
            InitializeComponent();

            // Runs after InitializeComponent, which creates scanNumber. With the default false,
            // scanNumber starts collapsed.
            SetupScanNumber();
        }
        public bool IsIgnoreSegment
        {
            get { return _isIgnoreSegment; }
            set
            {
                // Visibility is updated at once, so the property can be set at any time.
                _isIgnoreSegment = value;

                SetupScanNumber();
            }
        }

        private void SetupScanNumber()
        {
            scanNumber.Visibility = _isIgnoreSegment ? Visibility.Visible : Visibility.Collapsed;
        }
        
        public IClassicRulesViewModel RulesViewModel
        {
            get { return (IClassicRulesViewModel)GetValue(RulesViewModelProperty); }
            set { SetValue(RulesViewModelProperty, value); }
        }

        private void AddRule(object sender, RoutedEventArgs e)
        {
            RulesViewModel.AddRule();
        }

        private void RemoveRule(object sender, RoutedEventArgs e)
        {
            RemoveRules();
        }

        private void Default(object sender, RoutedEventArgs e)
        {
            RulesViewModel.Default();
        }

        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RemoveRules();
        }

        private void RemoveRules()
        {
            var cell = dGrid.CurrentCell;
            
            // SelectedItems is passed as an untyped list, and the view model casts it to its own
            // row type.
            RulesViewModel.RemoveRules(dGrid.SelectedItems);

            if (cell.Column != null)
            {
                // The refocus is deferred on the dispatcher, as in the China grid, and skipped
                // when no cell was current.
                Dispatcher.BeginInvoke(new System.Action(() => UIHelper.FocusSelectedItem(dGrid, cell.Column.DisplayIndex)));
            }
        }
    }
}
