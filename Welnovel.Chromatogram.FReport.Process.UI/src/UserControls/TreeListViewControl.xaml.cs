/*
 * A UserControl that wraps the tree-list view and exposes its inputs as dependency properties so
 * they can be set or bound from outside. The inner tree view binds to these properties. Its first
 * column takes its header from TreeColumnHeader through an ancestor lookup. Columns passes
 * straight through to the inner element's collection.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Chromatogram.FReport.Process.UI.UserControls
{
    public partial class TreeListViewControl : UserControl
    {
        public TreeListViewControl()
        {
            // This must run before Columns is used, because that property reads the element it
            // creates.
            InitializeComponent();
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof (IEnumerable), typeof (TreeListViewControl),
                                        new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof (DataTemplate), typeof (TreeListViewControl),
                                        new PropertyMetadata(null));

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate) GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty TreeColumnContentProperty =
            DependencyProperty.Register("TreeColumnContent", typeof (object), typeof (TreeListViewControl),
                                        new PropertyMetadata(null));

        public object TreeColumnContent
        {
            get { return GetValue(TreeColumnContentProperty); }
            set { SetValue(TreeColumnContentProperty, value); }
        }

        /// <summary>
        /// The tree view's generated first column reads this text as its header.
        /// </summary>
        public static readonly DependencyProperty TreeColumnHeaderProperty =
            DependencyProperty.Register("TreeColumnHeader", typeof (string), typeof (TreeListViewControl),
                                        new PropertyMetadata(null));

        public string TreeColumnHeader
        {
            get { return (string) GetValue(TreeColumnHeaderProperty); }
            set { SetValue(TreeColumnHeaderProperty, value); }
        }

        /// <summary>
        /// The default is a Binding with no path, which yields the item itself. This one default
        /// instance is shared by every control that leaves the property unset.
        /// </summary>
        public static readonly DependencyProperty TreeItemBindingProperty =
            DependencyProperty.Register("TreeItemBinding", typeof (BindingBase), typeof (TreeListViewControl),
                                        new PropertyMetadata(new Binding()));

        public BindingBase TreeItemBinding
        {
            get { return (BindingBase) GetValue(TreeItemBindingProperty); }
            set { SetValue(TreeItemBindingProperty, value); }
        }

        /// <summary>
        /// Columns added here reach the inner tree view's collection and trigger its tree-column
        /// insertion.
        /// </summary>
        public GridViewColumnCollection Columns
        {
            get { return TreeListView.Columns; }
        }
    }
}
