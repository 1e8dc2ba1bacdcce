/*
 * Dialog window that hosts the formula editor control formulaMain. Formula and ExpandedNodes pass
 * straight through to that control. Register stores the expanded nodes in UniversalStorage as one
 * '#'-joined string. The Ok and All buttons close the window with a true result, and All also sets
 * IsAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Windows
{
    public partial class FormulaEditWindow : IRegisterable
    {
        public FormulaEditWindow()
        {
            InitializeComponent();
        }

        public void Init(object rootObject, object currentObject, string rootObjectText, string currentObjectText)
        {
            formulaMain.Init(rootObject, currentObject, rootObjectText, currentObjectText);

            // A chromatogram as the current object hides the All button, so IsAll cannot be set
            // through it.
            if (currentObject is Chromatogram.Model.Chromatogram)
                btnAll.Visibility = System.Windows.Visibility.Collapsed;
        }

        public string Formula
        {
            get
            {
                return formulaMain.Formula;
            }

            set
            {
                formulaMain.Formula = value;
            }
        }

        public List<string> ExpandedNodes
        {
            get
            {
                return formulaMain.ExpandedNodes;
            }

            set
            {
                formulaMain.ExpandedNodes = value;
            }
        }

        string ExpandedNodesToString()
        {
            // For example, nodes "A" and "B" become "A#B".
            return string.Join("#", ExpandedNodes.Select(a => a));
        }

        void StringToExpandedNodes(string value)
        {
            // Null or empty text gives an empty list rather than null.
            if (string.IsNullOrEmpty(value))
            {
                ExpandedNodes = new List<string>();
                return;
            }

            // Empty entries are dropped, so "A##B" gives "A" and "B".
            ExpandedNodes = value.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        void OnClick(Buttons button)
        {
            DialogResult = button == Buttons.Ok;
            Close();
        }

        public void Register(UniversalStorage storage, string id)
        {
            // The key is the id followed by "ExpandedNodes". The getter and setter convert through
            // the '#' string.
            storage.Register(id + "ExpandedNodes", () => ExpandedNodesToString(), a => StringToExpandedNodes((string)a));
        }

        public bool IsAll { get; private set; }

        private void OnAllClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // IsAll is set before closing so callers can read it after the dialog returns true.
            IsAll = true;
            OnClick(Buttons.Ok);
        }
    }
}
