/*
 * A button that opens the full FormulaEditWindow for the bound Formula and writes the result back
 * when the dialog is accepted. The owning ChromatogramPackage is looked up from CurrentObject
 * through IOwned and passed to the dialog with CurrentObject. If the dialog reports IsAll, this
 * control's Formula is left alone. The formula is instead written into the same slot of every peak
 * in the package's chromatogram, with the slot index taken from this control's binding path. Click
 * is raised before the dialog opens.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.SpecialControls.FormulaEditWindowControls
{
    public partial class FormulaEditor
    {
        public FormulaEditor()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
            {
                txtBox.Focus();
            };
        }

        [Localizable(false)]
        public static readonly DependencyProperty FormulaProperty =
            DependencyProperty.Register("Formula", typeof (string), typeof (FormulaEditor), new PropertyMetadata(string.Empty));

        [Localizable(false)]
        public static readonly DependencyProperty CurrentObjectProperty =
            DependencyProperty.Register("CurrentObject", typeof(object), typeof(FormulaEditor), new PropertyMetadata(null));

        public string Formula
        {
            get { return ((string) GetValue(FormulaProperty)); }
            set { SetValue(FormulaProperty, value); }
        }

        public object CurrentObject
        {
            get { return GetValue(CurrentObjectProperty); }
            set { SetValue(CurrentObjectProperty, value); }
        }

        public event Action<object> Click;

        private void OnClick()
        {
            var handler = Click;
            if (handler != null) handler(this);
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            OnClick();
            var dlg = new FormulaEditWindow { Width = 1024, Height = 768, Formula = Formula };

            var owned = CurrentObject as IOwned;
            // The package is null when CurrentObject is not IOwned. The dialog still opens, but
            // ApplyAll then changes nothing.
            var package = owned == null ? null : owned.FindOwner<ChromatogramPackage>();
            dlg.Init(package, CurrentObject, Properties.Resources.FormulaEditor_Button_Click_Абсолютные_данные, Properties.Resources.FormulaEditor_Button_Click_Относительные_данные);
            GuiUtils.RegisterInStorage(dlg, Storage.ProjectStorage, "FormulaEditor");
            var result = GuiUtils.ShowDialog(dlg, true);
            // ShowDialog returns a nullable bool, and only an explicit true applies the result.
            // Cancelling or closing leaves Formula unchanged.
            if (result == true)
            {
                if (dlg.IsAll)
                {
                    ApplyAll(dlg.Formula, package);
                }
                else
                {
                    Formula = dlg.Formula;
                }
            }
        }

        private void ApplyAll(string formula, ChromatogramPackage package)
        {
            if (package == null) return;
            try
            {
                var binding = BindingOperations.GetBinding(this, FormulaProperty);
                if (binding == null) return;
                // The binding path must end in a one-digit index. For example, "Formula[2]" trims
                // to "Formula[2", its last character is "2", and the index is 2.
                var path = binding.Path.Path.TrimEnd(']');
                var indexStr = path.Substring(path.Length - 1, 1);
                // A path without a trailing digit makes int.Parse throw; the exception is caught
                // below and no peak is changed.
                var index = int.Parse(indexStr);
                var items = package.Chromatogram.AllPeaks(false).ToArray();
                foreach (var peak in items)
                {
                    peak.Formula[index] = formula;
                }
            }
            catch (Exception e)
            {
                // Any failure here is logged and swallowed. Peaks updated before the failure keep
                // the new formula.
                StaticLog.Log(e);
            }
        }
    }
}
