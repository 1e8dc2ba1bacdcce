/*
 * Evaluates the bound Formula against the objects passed to Init and shows the outcome. The
 * prepared expression goes to txtPrepare, and the value or error text goes to dtBlock, green on
 * success or an empty formula and red on failure. Init must be called before the button is used,
 * because preparation reads the stored root and current objects. A single OPN instance is reused
 * for every evaluation, and its LastError supplies the failure text.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.SpecialControls.FormulaEditWindowControls
{
    public partial class FormulaEditBox
    {
        public FormulaEditBox()
        {
            InitializeComponent();
            dtBlock.Text = String.Empty;
        }

        public void Init(object rootObject, object currentObject)
        {
            _rootObject = rootObject;
            _currentObject = currentObject;
        }

        /// <summary>
        /// An empty formula clears the result without reporting an error. A successful result goes
        /// through decimal when it fits, so it is shown in invariant culture without exponent notation.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            double result;
            var opnArgs = Utils.FormulaPrepareEx(_rootObject, _currentObject, Formula);
            txtPrepare.Text = opnArgs.Expression;
            if (opnArgs.IsEmptyFormula)
            {
                dtBlock.Text = "";
                dtBlock.Foreground = Brushes.Green;
                return;
            }
            if (_opn.Calc(opnArgs, out result))
            {
                // NaN and infinities fail this comparison and take the double branch, which avoids
                // the exception Convert.ToDecimal would throw for them.
                var strResult = Math.Abs(result) < (double)decimal.MaxValue
                    ? Convert.ToDecimal(result).ToString(System.Globalization.CultureInfo.InvariantCulture)
                    : result.ToString(System.Globalization.CultureInfo.InvariantCulture);
                dtBlock.Text = strResult;
                dtBlock.Foreground = Brushes.Green;
            }
            else
            {
                // Falls back to a resource message when the calculator reports failure without any
                // text.
                dtBlock.Text = String.IsNullOrEmpty(_opn.LastError) ? Properties.Resources.FormulaEditBox_Button_Click_Неопознанная_ошибка : _opn.LastError;
                dtBlock.Foreground = Brushes.Red;
            }
        }

        [Localizable(false)]
        public static readonly DependencyProperty FormulaProperty =
            DependencyProperty.Register("Formula", typeof (string), typeof (FormulaEditBox), new PropertyMetadata(null));

        public string Formula
        {
            get { return (string) GetValue(FormulaProperty); }
            set { SetValue(FormulaProperty, value); }
        }

        /// <summary>
        /// Reused on every click, so LastError always describes the most recent Calc call.
        /// </summary>
        private OPN _opn = new OPN();

        private object _rootObject;
        private object _currentObject;
    }
}
