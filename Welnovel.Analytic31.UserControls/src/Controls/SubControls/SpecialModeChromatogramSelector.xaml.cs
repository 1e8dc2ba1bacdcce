/*
 * A combo box that lists the chromatograms of the package found through the DataContext. On
 * selection, it asks the IAnalytic31View DataContext to switch the package to that chromatogram.
 * ChromatogramPackageBind follows DataContext changes and raises Changed, which rebuilds the list
 * sorted by Number and reselects the package's current chromatogram. In graduation mode, only
 * analysis chromatograms are shown.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Controls.GraduationControlsNew;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.SubControls
{
    public partial class SpecialModeChromatogramSelector : INotifyPropertyChanged
    {
        private ListCollectionView _items;

        private readonly ChromatogramPackageBind _chromatogramPackageBind = new ChromatogramPackageBind(true);

        public SpecialModeChromatogramSelector()
        {
            InitializeComponent();
            
            DataContextChanged += SpecialModeChromatogramSelector_DataContextChanged;
            _chromatogramPackageBind.Changed += _chromatogramPackageBind_Changed;
        }

        private bool _block;
        
        /// <summary>
        /// Ignored while ShuffleSpecialPackage runs from this control's own selection, so the list
        /// is not rebuilt under the combo box in mid-change.
        /// </summary>
        void _chromatogramPackageBind_Changed(object arg1, string arg2)
        {
            if (_block) return;

            // The selection handler is detached during the rebuild, so replacing Items and setting
            // SelectedItem do not call back into the view.
            SubscribeComboBox(false);
            var package = _chromatogramPackageBind.ChromatogramPackage;

            if (package == null)
            {
                // An empty view keeps the combo box bound to something when no package is
                // available.
                Items = new ListCollectionView(new string[0]);
            }
            else
            {
                var list = new List<ChromatogramWrapper>();
                // Sorted by Number; for example, numbers 3, 1, 2 appear as 1, 2, 3.
                list.AddRange(package.AllChromatograms.OrderBy(a => a.Number)
                    .Select(chromatogram => new ChromatogramWrapper(chromatogram)));
                // First throws if the package's current chromatogram is not among
                // AllChromatograms.
                var selectedItem = list.First(a => a.Chromatogram == package.Chromatogram);
                var collectionView = new ListCollectionView(list);
                
                var special = DataContext as IAnalytic31SpecialView;
                if (null != special)
                {
                    // The lambda reads IsGraduationMode each time the view filters, not once when
                    // the view is built.
                    collectionView.Filter = a => !special.IsGraduationMode || ((ChromatogramWrapper) a).Chromatogram.Purpose == ChromatogramPurpose.Analysis;
                }
                Items = collectionView;
                cmbBox.SelectedItem = selectedItem;
            }
            
            SubscribeComboBox(true);
        }

        void SpecialModeChromatogramSelector_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _chromatogramPackageBind.Bind(DataContext);
        }

        public ListCollectionView Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        /// <summary>
        /// Always removes the handler first, so it is attached at most once however often this is
        /// called.
        /// </summary>
        private void SubscribeComboBox(bool flg)
        {
            var box = cmbBox;
            box.SelectionChanged -= ComboBoxSelectionChanged;
            if(flg) box.SelectionChanged += ComboBoxSelectionChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

       [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if(null == comboBox) return;
            
            var chromatogram = comboBox.SelectedItem as ChromatogramWrapper;
            if(null == chromatogram) return;
            
            var view = DataContext as IAnalytic31View;
            if (null == view) return;
            
            _block = true;
            view.ShuffleSpecialPackage(chromatogram.Chromatogram);
            _block = false;
        }
    }
}
