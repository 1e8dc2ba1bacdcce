/*
 * Code-behind for a WPF control that exposes a header template property and reads the current
 * selection from its grid, GrdParams. SelectedParam returns the grid's selected item;
 * SelectedDevice finds the open group through the visual tree. Filter accepts only Param items
 * that carry a Tag and a Sensor category.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Interaction logic for InfoGrid.xaml
    /// </summary>
    public partial class InfoGrid
    {
        public InfoGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default is one empty DataTemplate held in the property metadata, so every InfoGrid
        /// without its own value shares that instance.
        /// </summary>
        public static readonly DependencyProperty HeaderControlTemplateProperty = DependencyProperty.Register("HeaderControlTemplate", typeof(DataTemplate), typeof(InfoGrid), new PropertyMetadata(new DataTemplate()));

        public DataTemplate HeaderControlTemplate
        {
            get { return (DataTemplate)GetValue(HeaderControlTemplateProperty); }
            set { SetValue(HeaderControlTemplateProperty, value); }
        }

        // 過濾 (Tag != null) (Category 含 Sensor) 的 Param
        private bool Filter(object obj)
        {
            Param param = obj as Param;
            // HasFlag passes a category that combines Sensor with other flags; objects that are
            // not Param, or have a null Tag, are rejected.
            return param != null && param.Tag != null && param.Info.Category.HasFlag(ParamCategory.Sensor);
        }


        /// <summary> 目前所選擇的參數 </summary>
        public Param SelectedParam
        {
            get { return GrdParams.SelectedItem as Param; }
        }

        /// <summary> 目前所選擇的設備類別 </summary>
        public ChromatographDevice SelectedDevice
        {
            get
            {
                // Only the first expanded Expander in visual-tree order counts, so if several
                // groups are open the later ones are ignored.
                Expander exp = this.GrdParams.GetVisualChildren<Expander>().FirstOrDefault(ex => ex.IsExpanded);
                if (exp == null) return null;
                CollectionViewGroup group = exp.DataContext as CollectionViewGroup;
                if (group == null) return null;
                // The group's Name is its grouping key; null is returned when that key is not a
                // ChromatographDevice.
                return group.Name as ChromatographDevice;
            }
        }
    }
}
