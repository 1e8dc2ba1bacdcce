/*
 * Shows the bound package's chromatograms in a data grid, sorted by number and filtered by the
 * context's mode, and lets the user switch the active chromatogram by selection or arrow keys or
 * set a calibration level from a right-click menu. A new DataContext goes to the package binder,
 * whose Changed event rebuilds Items and reselects the active chromatogram with the grid handlers
 * detached. A selection change calls ShuffleSpecialPackage with _block raised, so the package
 * change it causes does not rebuild the grid. A second DataContext handler binds the level
 * column's visibility to the context's calibration-mode flag.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Classes;

using System.Globalization;

using Welnovel.Analytic31.UserControls.Controls.GraduationControls.SubControls;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControlsNew
{
    /// <summary>
    /// Interaction logic for GraduationCacheDown.xaml
    /// </summary>
    public partial class GraduationCacheDown : INotifyPropertyChanged
    {
        #region свойство Items - ListBox's эвент источник

        private ListCollectionView _items;

        public ListCollectionView Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                // Raising the change lets XAML bindings to Items switch to the newly built view.
                OnPropertyChanged("Items");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so a listener removed between the null check and
            // the call cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// True only while DataGridSelectionChanged is applying the user's choice to the package.
        /// </summary>
        private bool _block;

        /// <summary>
        /// Tracks the package of the current DataContext; its Changed event is what rebuilds the
        /// grid.
        /// </summary>
        private readonly ChromatogramPackageBind _chromatogramPackageBind =
            new ChromatogramPackageBind(true);

        public GraduationCacheDown()
        {
            InitializeComponent();
            DataContextChanged += GraduationCacheDownDataContextChanged;
            _chromatogramPackageBind.Changed += ChromatogramPackageBindChanged;

            // A second handler on the same event: rebinds the level column's visibility to the new
            // context's calibration-mode flag.
            DataContextChanged += GraduationCacheDown_DataContextChanged;
        }

        private void GraduationCacheDown_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Binding binding = new Binding("IsGraduationMode")
            {
                Converter = BoolToVisibility.Instance,
                Source = DataContext
            };
            // The binding is rebuilt on every context change because its Source is the DataContext
            // object itself, not a path through it.
            BindingOperations.SetBinding(gradLevelColumn, DataGridColumn.VisibilityProperty, binding);
        }

        private void ChromatogramPackageBindChanged(object arg1, string arg2)
        {
            if (_block)
            {
                return;
            }

            // Handlers are detached during the rebuild so resetting Items and selection does not
            // call back into the package.
            SubscribeDataGrid(false);

            ChromatogramPackage chromatogramPackage =
                _chromatogramPackageBind.ChromatogramPackage;

            if (chromatogramPackage == null)
            {
                // An empty view clears the grid when no package is bound.
                Items = new ListCollectionView(new string[0]);
            }
            else
            {
                // New wrappers are made on every rebuild, so the selected item below must come
                // from this same list to match a row.
                var wrappers = new List<ChromatogramWrapper>();
                wrappers.AddRange(from chromatogram in chromatogramPackage.AllChromatograms
                                  orderby chromatogram.Number ascending
                                  select new ChromatogramWrapper(chromatogram));

                // First throws if the package's active chromatogram is missing from
                // AllChromatograms.
                ChromatogramWrapper activeWrapper =
                    wrappers.First(a => a.Chromatogram == chromatogramPackage.Chromatogram);

                // The filter is read each time the view filters, so it uses the mode flags as they
                // stand then, not as they were at rebuild.
                var view = new ListCollectionView(wrappers);
                

                var analyticSpecialView = DataContext as IAnalytic31SpecialView;
                // In calibration mode only calibration runs pass; otherwise every wrapper passes,
                // because a listed item is never null. Without the special view there is no
                // filter.
                if(analyticSpecialView != null)
                    view.Filter = a => analyticSpecialView.IsGraduationMode ? ((ChromatogramWrapper)a).Chromatogram.Purpose == ChromatogramPurpose.Calibration : analyticSpecialView.IsMiddleMode || (ChromatogramWrapper)a != null ;
                Items = view;

                // Selected while handlers are detached, so this does not call back into the
                // package via DataGridSelectionChanged.
                dataGrid.SelectedItem = activeWrapper;
            }
            // Handlers come back only after Items and the selection are settled.
            SubscribeDataGrid(true);
        }

        private void GraduationCacheDownDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _chromatogramPackageBind.Bind(DataContext);
        }

        /// <summary>
        /// Each handler is removed first, so true leaves exactly one subscription and false leaves
        /// none, however often this is called.
        /// </summary>
        private void SubscribeDataGrid(bool flg)
        {
            dataGrid.SelectionChanged -= DataGridSelectionChanged;
            if (flg)
            {
                dataGrid.SelectionChanged += DataGridSelectionChanged;
            }
            dataGrid.PreviewKeyDown -= DataGridPreviewKeyDown;
            if (flg)
            {
                dataGrid.PreviewKeyDown += DataGridPreviewKeyDown;
            }

            dataGrid.MouseUp -= DataGridPreviewMouseUp;
            if (flg)
            {
                dataGrid.MouseUp += DataGridPreviewMouseUp;
            }
        }

        private void SetGraduationLevel(Welnovel.Chromatogram.Model.Chromatogram chromatogram, int level)
        {
            // Reset to 0 first so the setter raises a change even when the same level is picked
            // again.
            chromatogram.GraduationLevelNumber = 0;
            chromatogram.GraduationLevelNumber = level;
        }

        private string GetHeader(int gradNumber)
        {
            return gradNumber == 0 ? Properties.Resources.GraduationCache_GetHeader_нет : gradNumber.ToString(CultureInfo.InvariantCulture);
        }

        void DataGridPreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any button release drops the previous menu; only a right click on a selected
            // chromatogram builds a new one.
            dataGrid.ContextMenu = null;

            if (e.ChangedButton != MouseButton.Right)
            {
                return;
            }

            var selItem = dataGrid.SelectedItem as ChromatogramWrapper;
            if (selItem == null)
            {
                return;
            }

            // With 3 levels the loop below makes 4 items: one for no level and one each for levels
            // 1 to 3.
            int totalLevels = selItem.Chromatogram.GraduationLevelSize;
            // The item equal to the current level is shown checked; level 0 checks the no-level
            // item.
            int selLevel = selItem.Chromatogram.GraduationLevelNumber;

            ContextMenu contextMenu = UserControlClasses.CreateContextMenu(null);
            // Inclusive bound: item 0 stands for no level, followed by one item per level.
            for (var i = 0; i <= totalLevels; ++i)
            {
                // Copied per pass so each click handler keeps its own level.
                int level = i;
                var autoMenu = new MenuItem
                {
                    Header = string.Format(Properties.Resources.GraduationCache_lstBox_PreviewMouseUp_Градуировочный_уровень__0_, GetHeader(level)),
                    IsCheckable = true,
                    IsChecked = (i == selLevel)
                };
                autoMenu.Click += (o, args) =>
                {
                    SetGraduationLevel(selItem.Chromatogram, level);
                    // Called after the level is set, so anything bound to the wrapper's text sees
                    // the new level.
                    selItem.OnTextPresentationChanged();
                };
                contextMenu.Items.Add(autoMenu);
            }
            UserControlClasses.SetupContextMenu(contextMenu);
            dataGrid.ContextMenu = contextMenu;
            // The menu is built after the click, so it is opened in code instead of waiting for
            // the usual context-menu trigger.
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Up and Down are marked handled so the grid's own key navigation does not move the
        /// selection a second time.
        /// </summary>
        private void DataGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                Move(1);
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                Move(-1);
                e.Handled = true;
            }
        }

        public void Move(int dir)
        {
            // The count covers only the rows that pass the view's filter.
            int total = dataGrid.Items.Count;
            if (total == 0)
            {
                return;
            }

            // Wraps around both ends; adding total keeps the sum non-negative when moving up from
            // index 0.
            int next = (dataGrid.SelectedIndex + dir + total) % total;

            // Setting the index raises SelectionChanged, which makes the newly selected
            // chromatogram the active one in the package.
            dataGrid.SelectedIndex = next;
        }

        private void DataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tmpDataGrid = sender as DataGrid;
            if (tmpDataGrid == null)
            {
                return;
            }

            // A null or non-wrapper selection, as when the grid is cleared, changes nothing in the
            // package.
            var selection = tmpDataGrid.SelectedItem as ChromatogramWrapper;
            if (selection == null)
            {
                return;
            }

            // The selection is only applied when the context is an IAnalytic31View; the filter
            // above relies on a different interface, IAnalytic31SpecialView.
            var view = DataContext as IAnalytic31View;
            if (view == null)
            {
                return;
            }

            // Keeps the package change from rebuilding this grid while the user's own selection is
            // applied.
            _block = true;
            view.ShuffleSpecialPackage(selection.Chromatogram);
            _block = false;
        }
    }
}
