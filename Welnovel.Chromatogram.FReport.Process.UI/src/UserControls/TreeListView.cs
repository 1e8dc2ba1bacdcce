/*
 * A tree view whose rows are laid out under grid columns. Columns are kept in a separate
 * collection. When a change leaves exactly one column, a tree column is placed in front of it.
 * That tree column shows the item template, and its header is bound to TreeColumnHeader on the
 * enclosing UserControl. Each row container is a TreeListViewItem, which works out its own depth
 * by walking up to its parent container.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Chromatogram.FReport.Process.UI.UserControls
{
    public class TreeListView : TreeView
    {
        public TreeListView()
        {
            // This handler is attached in the constructor, so it also sees columns added from
            // XAML.
            Columns.CollectionChanged += ColumnsCollectionChanged;
        }

        public static readonly DependencyProperty TreeItemTemplateProperty =
            DependencyProperty.Register("TreeItemTemplate", typeof (DataTemplate), typeof (TreeListView),
                                        new PropertyMetadata(null));

        public DataTemplate TreeItemTemplate
        {
            get { return (DataTemplate) GetValue(TreeItemTemplateProperty); }
            set { SetValue(TreeItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty TreeItemBindingProperty =
            DependencyProperty.Register("TreeItemBinding", typeof(BindingBase), typeof(TreeListView),
                                        new PropertyMetadata(null));

        public BindingBase TreeItemBinding
        {
            get { return (BindingBase)GetValue(TreeItemBindingProperty); }
            set { SetValue(TreeItemBindingProperty, value); }
        }

        private GridViewColumnCollection _columns;

        public GridViewColumnCollection Columns
        {
            // The collection is created on first access.
            get { return _columns ?? (_columns = new GridViewColumnCollection()); }
        }

        /// <summary>
        /// Inserting the tree column raises this event again with two columns, so only one tree
        /// column is added per trigger.
        /// </summary>
        private void ColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Columns.Count == 1)
            {
                var first = new GridViewColumn();
                // The header comes from the nearest ancestor UserControl's TreeColumnHeader
                // property, found through FindAncestor.
                var headerBinding = new Binding("TreeColumnHeader") {
                    RelativeSource = new RelativeSource() {
                        Mode = RelativeSourceMode.FindAncestor, AncestorType = typeof (UserControl)
                    }
                };

                BindingOperations.SetBinding(first, GridViewColumn.HeaderProperty, headerBinding);

                first.CellTemplate = TreeItemTemplate;
                // NaN lets the column size itself to its content.
                first.Width = double.NaN;
                Columns.Insert(0, first);
            }
        }

        private static DataTemplate CreateDefaultTemplate(BindingBase binding)
        {
            var textFactory = new FrameworkElementFactory(typeof(TextBlock));
            textFactory.SetBinding(TextBlock.TextProperty, binding);

            return new DataTemplate { VisualTree = textFactory };
        }

        /// <summary>
        /// Only top-level containers start expanded. Nested containers come from TreeListViewItem
        /// and keep the default.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem { IsExpanded = true };
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is TreeListViewItem);
        }
    }

    public class TreeListViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is TreeListViewItem);
        }

        /// <summary>
        /// -1 means the level has not been computed yet.
        /// </summary>
        private int _level = -1;

        /// <summary>
        /// The level is computed on first read and then cached. A root item's parent container is
        /// the TreeListView itself, not a TreeListViewItem, so roots get 0 and each nested item
        /// gets its parent's level plus 1.
        /// </summary>
        public int Level
        {
            get
            {
                if (_level != -1)
                    return _level;

                var parent = ItemsControlFromItemContainer(this) as TreeListViewItem;
                _level = (parent != null) ? parent.Level + 1 : 0;

                return _level;
            }
        }
    }
}
