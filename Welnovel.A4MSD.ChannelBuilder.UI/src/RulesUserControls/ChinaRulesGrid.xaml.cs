/*
 * Code-behind for the China rules grid, where buttons and the Delete command forward to the
 * ChinaRulesViewModel held in a dependency property. Removal passes the grid's selected rows to
 * the view model and then puts focus back on the same column.
 */
using System.Windows;
using System.Windows.Input;
using Welnovel.A4MSD.ChannelBuilder.UI.Classes;
using Welnovel.A4MSD.UI.Classes;
using System.Linq;

namespace Welnovel.A4MSD.ChannelBuilder.UI.RulesUserControls
{
    public partial class ChinaRulesGrid
    {
        public static readonly DependencyProperty ChinaRulesViewModelProperty = DependencyProperty.Register("ChinaRulesViewModel", typeof (ChinaRulesViewModel), typeof (ChinaRulesGrid), new PropertyMetadata(null));

        public ChinaRulesGrid()
        {
            InitializeComponent();
        }

        public ChinaRulesViewModel ChinaRulesViewModel
        {
            get { return (ChinaRulesViewModel)GetValue(ChinaRulesViewModelProperty); }
            set { SetValue(ChinaRulesViewModelProperty, value); }
        }

        private void RemoveRule(object sender, RoutedEventArgs e)
        {
            RemoveRules();
        }

        /// <summary>
        /// Nothing happens when the view model was built without settings.
        /// </summary>
        private void Default(object sender, RoutedEventArgs e)
        {
            ChinaRulesViewModel.Default();
        }

        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RemoveRules();
        }

        private void RemoveRules()
        {
            // Read before removal, because RemoveRules replaces every row object in Rules.
            var cell = dGrid.CurrentCell;

            ChinaRulesViewModel.RemoveRules(dGrid.SelectedItems.Cast<ChinaRuleViewModel>().ToArray());

            if (cell.Column != null)
            {
                // Queued on the dispatcher, so focusing runs after this handler returns, once the
                // grid can show the rebuilt Rules.
                Dispatcher.BeginInvoke(new System.Action(() => UIHelper.FocusSelectedItem(dGrid, cell.Column.DisplayIndex)));
            }
        }
    }
}
