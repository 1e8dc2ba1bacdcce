/*
 * Attaches a molar-mass value to a TextBox and recalculates it as the user types a chemical
 * formula. Setting the attached property subscribes the box to KeyUp. Each key release parses the
 * text with FormulaParser against PeriodicTable.Instance and writes any non-null result back to
 * the same property. FormulaParser splits the formula into non-digit runs with optional counts and
 * sums the table masses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Reference.Dialog.MolarMassHelper
{
    public class MolarMassHelper
    {
        public static readonly DependencyProperty MolarMassProperty =
            DependencyProperty.RegisterAttached("MolarMass", typeof(double?), typeof(MolarMassHelper),
            new FrameworkPropertyMetadata(-0.1, MolarMassChangedCallback));

        /// <summary>
        /// Runs whenever the attached value changes, including the writes made by TextBoxKeyUp.
        /// Removing the handler before adding it keeps exactly one KeyUp subscription however often
        /// the value changes.
        /// </summary>
        private static void MolarMassChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if (textBox == null) return;

            textBox.KeyUp -= TextBoxKeyUp;
            textBox.KeyUp += TextBoxKeyUp;
        }

        private static void TextBoxKeyUp(object sender, KeyEventArgs e)
        {
            var txtBox = sender as TextBox;
            if (txtBox == null) return;

            // Read-only boxes keep their current value.
            if (txtBox.IsReadOnly) return;

            // Null means the text could not be resolved, so the previous value stays. NaN is not
            // null, so a parse exception still overwrites the value.
            var molarMas = FormulaParser.Parse(txtBox.Text, PeriodicTable.Instance);
            if (molarMas != null) 
                txtBox.SetValue(MolarMassProperty, molarMas);
        }

        private static void TextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var txtBox = sender as TextBox;
            if (txtBox == null) return;

            var molarMas = FormulaParser.Parse(txtBox.Text, PeriodicTable.Instance);
            txtBox.SetValue(MolarMassProperty, molarMas);
        }

        public static void SetMolarMass(DependencyObject textBox, double value)
        {
            textBox.SetValue(MolarMassProperty, value);
        }
        public static double GetMolarMass(DependencyObject textBox)
        {
            return (double)textBox.GetValue(MolarMassProperty);
        }

    }

    public static class FormulaParser
    {

        /// <summary>
        /// Returns null when the text has no match or any run has an unknown symbol. Returns NaN
        /// when an exception is thrown, such as a null formula or a count too large for Int32.
        /// </summary>
        public static double? Parse(string formula, Dictionary<string, double> table)
        {
            try
            {
                // Each match is a run of non-digits followed by optional digits. For example,
                // "H2O" yields ("H","2") and ("O","").
                var regex = new Regex(@"(\D+)(\d*)");
                if (!regex.Match(formula).Success)
                    return null;

                MatchCollection mc = regex.Matches(formula);
                double answer = 0;

                foreach (Match elementGroup in mc)
                {
                    var masses = FindElements(elementGroup.Groups[1].Value, table);

                    if (!masses.Any())
                        return null;

                    int count = 1;
                    if (elementGroup.Groups[2].Value != "")
                        count = System.Convert.ToInt32(elementGroup.Groups[2].Value);

                    // The count multiplies only the last mass in the run. So "Ca(OH)2" gives the
                    // run "Ca(OH)", which resolves to Ca, O and H, and only H is doubled.
                    masses[masses.Count - 1] = masses[masses.Count - 1]*count;

                    answer += masses.Sum();

                }
                return answer;
            }
            catch (System.Exception)
            {
                return double.NaN;
            }

        }

        private static List<double> FindElements(string formula, Dictionary<string, double> table)
        {
            var returnResult = new List<double>();

            // A run that is itself a key resolves as one symbol without splitting.
            if (table.Keys.Contains(formula))
            {
                returnResult.Add(table[formula]);
                return returnResult;
            }

            // Splits the run into an uppercase letter with an optional lowercase one. Characters
            // outside that pattern, such as parentheses, are skipped.
            var subRegex = new Regex(@"([A-Z]{1}[a-z]?)");
            if (!subRegex.Match(formula).Success) return returnResult;

            foreach (Match fElem in subRegex.Matches(formula))
            {
                if (!table.Keys.Contains(fElem.Groups[1].Value))
                {
                    // One unknown symbol empties the list, which makes Parse return null.
                    returnResult.Clear();
                    return returnResult;
                }
                returnResult.Add(table[fElem.Groups[1].Value]);
            }

            return returnResult;
        }

    }
}
