/*
 * Generic tree node in which T is the concrete node type itself, so Root and Parent come back
 * strongly typed. The id is checked once in the constructor and then fixed. IsSelected and
 * IsExpanded notify only on a real change. A selection change, whether selecting or deselecting,
 * is also reported to Root when Root is a BaseTreeView<T>.
 */
namespace Welnovel.Analytic31.UserControls.Classes {
    public abstract class BaseTreeNode<T> : BaseNotifyPropertyChanged where T : BaseTreeNode<T> {
        protected BaseTreeNode(string id) {
            TreeNodeAssertions.AssertId(id);
            Id = id;
        }

        private bool _isSelected;
        private bool _isExpanded;

        public bool IsSelected {
            get { return _isSelected; }
            set {
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged(() => IsSelected);

                // The cast gives null when Root is unset or is an ordinary node, and then no tree
                // is notified.
                var tree = Root as BaseTreeView<T>;
                if (tree != null) 
                    tree.OnSelectedItemChanged(this);
            }
        }

        public bool IsExpanded {
            get { return _isExpanded; }
            set {
                if (_isExpanded == value) return;
                _isExpanded = value;
                OnPropertyChanged(() => IsExpanded);
            }
        }

        public readonly string Id;

        public T Root { get; set; }

        public T Parent { get; set; }
    }
}
