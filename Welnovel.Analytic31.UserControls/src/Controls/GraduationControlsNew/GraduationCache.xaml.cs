/*
 * Lists the calibration chromatograms of the bound package and lets the user pick one or set its
 * graduation level. When the package binding reports a change, the list is rebuilt as wrappers
 * sorted by number and filtered to the Calibration purpose, and the package's current chromatogram
 * is selected. Picking an item asks the IAnalytic31View data context to switch to it. The _block
 * flag keeps the change events raised during that switch from rebuilding the list. A right-click
 * opens a menu of levels, and the Up and Down keys cycle the selection with wrap-around.
 */
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using System.Linq;
using System.Globalization;

using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControlsNew
{
    /// <summary>
    /// Interaction logic for GraduationCache.xaml
    /// </summary>
    public partial class GraduationCache : INotifyPropertyChanged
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
                OnPropertyChanged("Items");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
			{
                handler(this, new PropertyChangedEventArgs(propertyName));
			}
        }

        #endregion

        /// <summary>
        /// True only while ShuffleSpecialPackage runs from a selection change.
        /// </summary>
        private bool _block;

        private readonly ChromatogramPackageBind _chromatogramPackageBind =
            new ChromatogramPackageBind(true);

        public GraduationCache()
        {
            InitializeComponent();
            DataContextChanged += GraduationCacheDataContextChanged;
            _chromatogramPackageBind.Changed += ChromatogramPackageBindChanged;
        }

        #region

        /// <summary>
        /// List handlers are detached during the rebuild, so setting Items and SelectedItem here
        /// never calls ShuffleSpecialPackage.
        /// </summary>
        private void ChromatogramPackageBindChanged(object arg1, string arg2)
        {
            if (_block)
            {
                return;
            }

            SubscribeListBox(false);

            ChromatogramPackage chromatogramPackage =
                _chromatogramPackageBind.ChromatogramPackage;

            if (chromatogramPackage == null)
            {
                // An empty view clears the list when no package is bound.
                Items = new ListCollectionView(new string[0]);
            }
            else
            {
                var wrappers = new List<ChromatogramWrapper>();
                    wrappers.AddRange(from chromatogram in chromatogramPackage.AllChromatograms
                                                             orderby chromatogram.Number ascending
                                     select new ChromatogramWrapper(chromatogram));

                // The package's current chromatogram must be among AllChromatograms, because First
                // throws when nothing matches.
                ChromatogramWrapper activeWrapper = wrappers.First(a => a.Chromatogram == chromatogramPackage.Chromatogram);

                var view = new ListCollectionView(wrappers) {Filter = a => ((ChromatogramWrapper)a).Chromatogram.Purpose == ChromatogramPurpose.Calibration};
                Items = view;

                lstBox.SelectedItem = activeWrapper;
            }
            SubscribeListBox(true);
        }

        /// <summary>
        /// Handlers are always removed first, so repeated calls with true never add a handler
        /// twice, and false just detaches them.
        /// </summary>
        private void SubscribeListBox(bool flg)
        {
            lstBox.SelectionChanged -= ListBoxSelectionChanged;
            if (flg)
			{
                lstBox.SelectionChanged += ListBoxSelectionChanged;
			}
            lstBox.PreviewKeyDown -= LstBoxPreviewKeyDown;
            if (flg)
			{
                lstBox.PreviewKeyDown += LstBoxPreviewKeyDown;
			}
            
            lstBox.MouseUp -= LstBoxPreviewMouseUp;
            if (flg)
			{
                lstBox.MouseUp += LstBoxPreviewMouseUp;
			}
        }

        private void LstBoxPreviewMouseUp(object sender,MouseButtonEventArgs e)
        {
            // The menu is dropped on every mouse-up and rebuilt for the selected item on a
            // right-click, so it always shows that item's current level.
            lstBox.ContextMenu = null;

            if (e.ChangedButton != MouseButton.Right)
			{
				return;
			}
				
            var selItem = lstBox.SelectedItem as ChromatogramWrapper;
            if (selItem == null)
			{
				return;
			}
				
            int totalLevels = selItem.Chromatogram.GraduationLevelSize;
            int selLevel = selItem.Chromatogram.GraduationLevelNumber;
				
            ContextMenu contextMenu = UserControlClasses.CreateContextMenu(null);
            // The loop is inclusive, so the menu has GraduationLevelSize + 1 entries; with size 3
            // these are the none entry, 1, 2 and 3.
            for (var i = 0; i <= totalLevels; ++i)
            {
                // Each click handler captures its own copy; capturing i would give every handler
                // the loop's final value.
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
                                          selItem.OnTextPresentationChanged();
                                      };
                contextMenu.Items.Add(autoMenu);
            }
            UserControlClasses.SetupContextMenu(contextMenu);
            lstBox.ContextMenu = contextMenu;
            contextMenu.IsOpen = true;
        }

        private void SetGraduationLevel(Welnovel.Chromatogram.Model.Chromatogram chromatogram,int level)
        {
            // The level passes through 0 on every call, even when the same level is picked again.
            chromatogram.GraduationLevelNumber = 0;
            chromatogram.GraduationLevelNumber = level;
        }

        private string GetHeader(int gradNumber)
        {
            return gradNumber == 0 ? Properties.Resources.GraduationCache_GetHeader_нет : gradNumber.ToString(CultureInfo.InvariantCulture);
        }

        private void LstBoxPreviewKeyDown(object sender, KeyEventArgs e)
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

        /// <summary>
        /// Moves the selection by dir with wrap-around; for example, with 5 items, index 4 and dir
        /// 1 give 0.
        /// </summary>
        public void Move(int dir)
        {
            int total = lstBox.Items.Count;
            if (total == 0)
            {
                return;
            }

            // Adding total keeps the result non-negative: with index 0, dir -1 and 5 items, (0 - 1
            // + 5) % 5 = 4.
            int next = (lstBox.SelectedIndex + dir + total)%total;

            lstBox.SelectedIndex = next;
        }

        private void GraduationCacheDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Rebinds the package tracker to each new data context; the list is rebuilt from its
            // Changed event.
            _chromatogramPackageBind.Bind(DataContext);
        }

        private void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox == null)
            {
                return;
            }

            var selection = listBox.SelectedItem as ChromatogramWrapper;
            if (selection == null)
            {
                return;
            }

            var view = DataContext as IAnalytic31View;
            if (view == null)
			{
                return;
			}
				
            // Set during the call so that Changed events raised while the package switches are
            // ignored and the current list and selection stay.
            _block = true;
            view.ShuffleSpecialPackage(selection.Chromatogram);
            _block = false;
        }


        #endregion
    }
}
