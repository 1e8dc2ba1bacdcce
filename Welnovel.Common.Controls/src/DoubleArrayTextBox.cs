/*
 * Binds a text box to a double array, typed as a list separated by ";" or ",". ViewToValue maps
 * each item through the special values or the parser and clamps it to Min..Max. It replaces Value
 * only when every item is valid, and empty text sets Value to null. RefreshView always rewrites
 * the text from the stored array, so a rejected entry reverts on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Controls.Common
{
    public class DoubleArrayTextBox : DigitArrayTextBox<double>
    {
        public DoubleArrayTextBox()
        {
            Utils.FillDefaultBoxValues(AddToSpecialValues);
        }

        protected override void OnDependencyPropertyChanged(string name)
        {
            RefreshView();
        }

        protected override void RefreshView()
        {
            Text = Rounded ? Utils.ToStringEx(Value, Format, StringFormat) : Utils.ToStringEx(Value);
        }

        protected override void ViewToValue()
        {
            var t = Text;
            if (string.IsNullOrEmpty(t))
            {
                Value = null;
                return;
            }
            var allValid = true;
            var values = new List<double>();
            // Commas count as separators too, so "1,5" becomes the two items 1 and 5, not 1.5.
            t = t.Replace(',', ';');
            foreach (var str in t.Split(';'))
            {
                // Empty items are skipped, so "1;;2" gives [1, 2].
                if (string.IsNullOrEmpty(str)) continue;
                double v;
                // double.MinValue marks unparsable text; parsed items are clamped only after the
                // check below.
                double res =  CheckForSpecialValues(str, out v) ? Utils.MakeInRange(v, Min, Max) : Utils.ToDouble(str, double.MinValue);

                // The first unparsable item stops the loop and leaves Value as it was.
                if (Math.Abs(res - double.MinValue) < double.Epsilon)
                {
                    allValid = false;
                    break;
                }
                
                values.Add(Utils.MakeInRange(res, Min, Max));
            }
            if (allValid)
            {
                Value = values.ToArray();
            }
            RefreshView();
        }

        /// <summary>
        /// A null array is left alone; otherwise a new array of clamped items replaces it.
        /// </summary>
        protected override void BorderValuesChanged()
        {
            if (Value == null) return;
            var values = new List<double>();
            for (var i = 0; i < Value.Length; i++)
                values.Add(Utils.MakeInRange(Value[i], Min, Max));
            Value = values.ToArray();
            RefreshView();
        }
    }
}
