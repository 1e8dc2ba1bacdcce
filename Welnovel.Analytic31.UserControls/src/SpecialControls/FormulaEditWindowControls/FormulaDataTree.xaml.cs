/*
 * Shows a FormulaModelView as a tree from which the user picks references for a formula.
 * Double-clicking a leaf, or dragging it, produces "{id}" text, which is delivered through
 * NeedPaste. A leaf that stands for a whole collection opens a context menu instead, listing every
 * CollectionFunction value. The chosen value is pasted as "{id;function}" through the Add command,
 * using the id remembered at the double-click. Expanded node ids are tracked in ExpandedNodes as
 * the user expands and collapses items. On first load they are replayed onto the model with
 * tracking suspended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.SpecialControls.FormulaEditWindowControls
{
    [Localizable(false)]
    public partial class FormulaDataTree
    {
        public FormulaDataTree()
        {
            InitializeComponent();
            CreateCommands();
            Loaded += FormulaDataTreeLoaded;
        }

        private void FormulaDataTreeLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the expansion restore run only on the first load, not on every
            // reload of the control.
            Loaded -= FormulaDataTreeLoaded;
            // While this flag is set, ChangeExpandedNodes ignores expand and collapse events, so
            // restoring saved ids cannot edit the list being enumerated.
            _blockChange = true;
            foreach (var expandedNode in ExpandedNodes)
            {
                Expand(expandedNode);
            }
            _blockChange = false;
        }

        private void Expand(string id)
        {
            var model = FormulaModelView;
            if (model == null) return;
            // Saved ids that no longer exist in the current model are skipped without error.
            var node = model.FindNode(id);
            if (node == null) return;
            node.IsExpanded = true;

        }

        public static readonly DependencyProperty FormulaModelViewProperty =
            DependencyProperty.Register("FormulaModelView", typeof (FormulaModelView), typeof (FormulaDataTree), new PropertyMetadata(null));

        public FormulaModelView FormulaModelView
        {
            get {
                return (FormulaModelView)GetValue(FormulaModelViewProperty);
            }
            set { SetValue(FormulaModelViewProperty, value); }
        }

        private bool _blockChange;
        private string selectedId;
        private List<string> _expandedNodes = new List<string>();

        /// <summary>
        /// Can be replaced wholesale by a caller to save or restore expansion. If it is set to
        /// null, ChangeExpandedNodes recreates it.
        /// </summary>
        public List<string> ExpandedNodes
        {
            get { return _expandedNodes; }
            set { _expandedNodes = value; }
        }

        private void TreeViewCheckAllowDrag(object sender, DragDropListEventArgs e)
        {
            var treeView = (TreeView)sender;
            var nodeView = treeView.SelectedItem as FormulaNodeView;
            if (nodeView == null) return;
            // Only leaves can be dragged; a node with children refuses the drag.
            if (nodeView.NextItems.Any())
            {
                e.CanDo = false;
                return;
            }

            e.DragItem = GetText(nodeView);
            e.CanDo = true;
        }

        private static string GetText(FormulaNodeView nodeView)
        {
            return GetText(nodeView.Id);
        }

        private static string GetText(string id)
        {
            // Wraps an id in braces, so the id "A.B" becomes "{A.B}".
            return "{" + id + "}";
        }

        private void TreeViewExpanded(object sender, RoutedEventArgs e)
        {
            // OriginalSource is used because the Expanded event bubbles up to the tree from
            // whichever nested TreeViewItem raised it.
            ChangeExpandedNodes(e.OriginalSource, true);
        }

        private void TreeViewCollapsed(object sender, RoutedEventArgs e)
        {
            ChangeExpandedNodes(e.OriginalSource, false);
        }

        /// <summary>
        /// When flg is true the id is added, and when it is false the id is removed. The Contains
        /// check keeps each id in the list at most once.
        /// </summary>
        private void ChangeExpandedNodes(object obj, bool flg)
        {
            if (_blockChange) return;
            var item = obj as TreeViewItem;
            if (item == null) return;
            var nodeView = item.DataContext as FormulaNodeView;
            if (nodeView == null) return;
            var nodeId = nodeView.Id;
            if (ExpandedNodes == null)
                ExpandedNodes = new List<string>();
            var list = ExpandedNodes;
            if (list.Contains(nodeId))
            {
                if (!flg)
                    list.Remove(nodeId);
            }
            else
            {
                if (flg)
                    list.Add(nodeId);
            }
        }

        public event Action<string> NeedPaste;

        private void OnNeedPaste(string item)
        {
            var handler = NeedPaste;
            if (handler != null) handler(item);
        }

        private void tree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var tree = sender as TreeView;
            if (tree == null) return;
            var nodeView = tree.SelectedItem as FormulaNodeView;
            if (nodeView == null) return;
            // A double-click on a branch does nothing here.
            if (nodeView.NextItems.Any()) return;
            if (nodeView.IsCollection)
            {
                // Kept for AddExecute, which runs later when a menu entry is picked.
                selectedId = nodeView.Id;
                // The menu is built once, the first time it is needed.
                if (ctxMenu.Items.Count==0)
                    InitContextMenu();
                ctxMenu.IsOpen = true;
            }
            else
            {
                OnNeedPaste(GetText(nodeView));
            }
        }

        private void InitContextMenu()
        {
            var items = new List<CommandWithParam>();
            // Adds one entry per CollectionFunction value, each bound to the shared Add command
            // with that value as its parameter.
            foreach (CollectionFunction function in Enum.GetValues(typeof(CollectionFunction)))
            {
                items.Add(new CommandWithParam(Add, function, function.ConvertToString()));
            }
            ctxMenu.Items.CreateMenuItems(items.ToArray());
        }


        private void CreateCommands()
        {
            Add = Analytic31Command.CreateCommand(AddExecute, a => true);
        }

        public IAnalytic31Command Add
        {
            get; private set;
        }

        private void AddExecute(object obj)
        {
            // Parameters that are not a CollectionFunction are ignored. With selectedId "A", the
            // pasted text is "{A;" followed by the function name and "}".
            if (!(obj is CollectionFunction)) return;
            var func = (CollectionFunction)obj;
            OnNeedPaste(GetText(string.Format("{0};{1}", selectedId, func)));
        }
    }
}
