/*
 * Edits a double value together with a tolerance, written as "value ± delta". Delta, MinDelta and
 * MaxDelta are two-way dependency properties. Changing Delta refreshes the view, and changing
 * either bound clamps Delta again. The key handlers help type the ± sign: Space or Tab inserts it,
 * and typing "+-" or "-+" turns that pair into it. ViewToValue splits the text on ±, clamps each
 * part to its own range and commits only valid parts, then RefreshView rewrites the text from
 * Value and Delta.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Welnovel.Controls.Common
{
    public class DeltaValueTextBox : DoubleTextBox
    {
        private static void DeltaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DeltaValueTextBox)d).OnDependencyPropertyChanged(e.Property.Name);
        }

        /// <summary>
        /// With the default of 0, no "±delta" suffix is shown in the unrounded view.
        /// </summary>
        public static readonly DependencyProperty DeltaProperty =
            DependencyProperty.Register("Delta", typeof(double), typeof(DeltaValueTextBox),
            new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    DeltaChanged));

        public double Delta
        {
            get { return (double)GetValue(DeltaProperty); }
            set { SetValue(DeltaProperty, value); }
        }

        /// <summary>
        /// MinDelta and MaxDelta both start at 0, and every parsed or stored Delta is passed
        /// through MakeInRange with them.
        /// </summary>
        public static readonly DependencyProperty MinDeltaProperty =
           DependencyProperty.Register("MinDelta", typeof(double), typeof(DeltaValueTextBox),
           new FrameworkPropertyMetadata(0.0,
               FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                   DeltaBorderChanged));

        public double MinDelta
        {
            get { return (double)GetValue(MinDeltaProperty); }
            set { SetValue(MinDeltaProperty, value); }
        }

        public static readonly DependencyProperty MaxDeltaProperty =
           DependencyProperty.Register("MaxDelta", typeof(double), typeof(DeltaValueTextBox),
           new FrameworkPropertyMetadata(0.0,
               FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                   DeltaBorderChanged));

        public double MaxDelta
        {
            get { return (double)GetValue(MaxDeltaProperty); }
            set { SetValue(MaxDeltaProperty, value); }
        }

        private static void DeltaBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DeltaValueTextBox)d).DeltaBorderValuesChanged();
        }

        public DeltaValueTextBox()
        {
            // Preview handlers run before the TextBox processes the key, so they can take over
            // Space and Tab.
            PreviewKeyDown += DeltaValueTextBox_PreviewKeyDown;
            PreviewKeyUp += DeltaValueTextBox_PreviewKeyUp;
            // Registers the default special words so that CheckForSpecialValues can map them to
            // numbers for both parts.
            Utils.FillDefaultBoxValues(AddToSpecialValues);
        }

        private void DeltaValueTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.OemPlus:
                case Key.OemMinus:
                case Key.Add:
                case Key.Subtract:
                    // At key-up the typed sign is already in the text. For example, typing "5+-"
                    // leaves "5+-"; index 1 is found, those two characters are selected and
                    // replaced, giving "5±".
                    var caretIndex = Text.IndexOf("+-");
                    if (caretIndex < 0) caretIndex = Text.IndexOf("-+");
                    // Nothing is done if no pair is found, or if a ± already exists, so the text
                    // holds at most one ± produced this way.
                    if (caretIndex < 0 || Text.Contains('±')) return;
                    SelectionStart = caretIndex;
                    SelectionLength = 2;
                    InsertText(DigitFormat.PlusMinus);
                    e.Handled = true;
                    return;
            }
        }

        private void DeltaValueTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Space:
                case Key.Tab:
                    // Handled is set even when ± is already present, so Space is never typed and
                    // Tab never moves focus out of the box.
                    if (!Text.Contains('±')) InsertText(DigitFormat.PlusMinus);
                    e.Handled = true;
                    return;
            }
        }
        protected override void RefreshView()
        {
            // Rounded output comes from Format with both numbers. Otherwise the text is Value's
            // text followed by "±" and Delta's text, unless Delta is 0 or NaN, in which case only
            // the value is shown.
            var delta = Rounded
                            ? Format.ToString(Value, Delta, StringFormat)
                            : Utils.ToStringEx(Value) +
                              (Delta == 0 || double.IsNaN(Delta) ? "" : DigitFormat.PlusMinus + Utils.ToStringEx(Delta));
            Text = delta;
        }

        protected virtual void InsertText(string value)
        {
            // Replaces the current selection with value and places the caret after it. For
            // example, with Text "12", the caret at 2 and no selection, inserting "±" gives "12±"
            // with the caret at 3.
            var selectionStart = SelectionStart;
            var selectionLength = SelectionLength;
            var oldE = selectionStart + selectionLength;
            var str = Text.Substring(0, selectionStart) + value + Text.Substring(oldE, Text.Length - oldE);

            Text = str;
            CaretIndex = selectionStart + value.Length;
        }

        protected override void ViewToValue()
        {
            // Spaces are removed before splitting, so "1 ± 0.5" gives the parts "1" and "0.5".
            // Text without ± gives one part, and a third part is ignored by the step check.
            var txts = Utils.ReplaceEx(Text, " ", string.Empty).Split('±');
            var step = 0;
            double v = 0, d = 0;
            var validV = false;
            var validD = false;
            foreach (var txt in txts)
            {
                if (step > 1) break;
                switch (step)
                {
                    case 0:
                        double nv;
                        if (CheckForSpecialValues(txt, out nv))
                        {
                            v = Utils.MakeInRange(nv, Min, Max);
                            validV = true;
                        }
                        else
                            v = Utils.MakeInRange(Utils.ToDouble(txt, Value, out validV), Min, Max);
                        step = 1;
                        continue;
                    case 1:
                        // This tests the stored Value, not the just-parsed v. While Value is NaN,
                        // Delta is reset to 0 and the second part is not parsed at all.
                        if (double.IsNaN(Value))
                        {
                            Delta = 0;
                            validD = true;
                        }
                        else
                        {
                            double nd;
                            if (CheckForSpecialValues(txt, out nd))
                            {
                                d = Utils.MakeInRange(nd, MinDelta, MaxDelta);
                                validD = true;
                            }
                            else
                                d = Utils.MakeInRange(Utils.ToDouble(txt, Delta, out validD), MinDelta, MaxDelta);
                        }
                        step = 2;
                        continue;
                }
            }
            // Step 1 means there was no ± part, so a valid value is committed and Delta is reset
            // to 0. Step 2 commits only if both parts are valid. Otherwise nothing is stored, and
            // RefreshView restores the text from the old values.
            switch (step)
            {
                case 1:
                    if (validV)
                    {
                        Value = v;
                        Delta = 0;
                    }
                    break;
                case 2:
                    if (validV && validD)
                    {
                        Value = v;
                        Delta = d;
                    }
                    break;
            }
            RefreshView();
        }

        /// <summary>
        /// Only Value is clamped here; Delta is kept in range by DeltaBorderValuesChanged when its
        /// own bounds change.
        /// </summary>
        protected override void BorderValuesChanged()
        {
            Value = Utils.MakeInRange(Value, Min, Max);
            RefreshView();
        }

        protected virtual void DeltaBorderValuesChanged()
        {
            Delta = Utils.MakeInRange(Delta, MinDelta, MaxDelta);
            RefreshView();
        }
    }
}
