/*
 * Combines the formula tree and the edit box. Init builds a FormulaModelView from the root and
 * current objects, gives the same objects to the edit box for evaluation, and publishes the model
 * for binding. A reference picked in the tree is appended to Formula. ExpandedNodes passes
 * straight through to the tree, and the tree replays it on its first Loaded, so it must be set
 * before then to take effect.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.SpecialControls.FormulaEditWindowControls
{
    [Localizable(false)]
    public partial class FormulaMain
    {
        public FormulaMain()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty FormulaModelViewProperty =
            DependencyProperty.Register("FormulaModelView", typeof (FormulaModelView), typeof (FormulaMain), new PropertyMetadata(null));

        public FormulaModelView FormulaModelView
        {
            get { return (FormulaModelView)GetValue(FormulaModelViewProperty); }
            set { SetValue(FormulaModelViewProperty, value); }
        }

        public static readonly DependencyProperty FormulaProperty =
            DependencyProperty.Register("Formula", typeof (string), typeof (FormulaMain), new PropertyMetadata(null));

        public string Formula
        {
            get { return ((string) GetValue(FormulaProperty)); }
            set { SetValue(FormulaProperty, value); }
        }

        public List<string> ExpandedNodes
        {
            get { return formulaTree.ExpandedNodes; }
            set { formulaTree.ExpandedNodes = value; }
        }
        public void Init(object rootObject, object currentObject, string rootObjectText, string currentObjectText)
        {
            var model = new FormulaModelView();
            // A chromatogram as the current object gets no current-object branch. The "." start id
            // makes current-object ids look like ".Area", while root ids have no leading dot.
            if (!(currentObject is Chromatogram.Model.Chromatogram))
            {
                model.AddToTree(currentObject, "*CurrentObject*", ".", currentObjectText);
            }
            model.AddToTree(rootObject, "*RootObject*", string.Empty, rootObjectText);
            formulaEditBox.Init(rootObject, currentObject);
            FormulaModelView = model;
        }

        private void formulaTree_NeedPaste(string text)
        {
            var formula = Formula;
            // With Formula "{A}" and text "{B}" the result is "{A}+{B}"; a null or empty Formula
            // becomes just "{B}".
            Formula = string.IsNullOrEmpty(formula) ? text : formula + "+" + text;
        }
    }
}
