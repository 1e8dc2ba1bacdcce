/*
 * A node of the formula reference tree. Name falls back to Id while unset. IsExpanded raises a
 * change notification on every set, even when the value is unchanged. IsCollection marks nodes
 * whose leaves represent a whole collection and need a function chosen before pasting.
 */
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.SpecialControls.FormulaEditWindowControls
{
    public class FormulaNodeView : BaseTreeNode<FormulaNodeView>
    {
        public FormulaNodeView(string id) : base(id) { }

        private string _name;

        public string Name
        {
            get { return _name ?? Id; }
            set { _name = value; }
        }


        private bool _isExpanded;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsCollection { get; set; }

    }
}
