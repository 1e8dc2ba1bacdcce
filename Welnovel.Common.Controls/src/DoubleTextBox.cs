namespace Welnovel.Controls.Common
{
    public class DoubleTextBox : DigitTextBox<double>
    {
        /// <summary>
        /// Edits a double. Typed text is matched against special words first, otherwise parsed with
        /// the current Value as fallback. The result is clamped to Min..Max and then formatted
        /// back, so invalid text reverts to the previous number.
        /// </summary>
        public DoubleTextBox()
        {
            Utils.FillDefaultBoxValues(AddToSpecialValues);
        }

        protected override void OnDependencyPropertyChanged(string name)
        {
            RefreshView();
        }

        protected override void RefreshView()
        {
            Text = Rounded ? Format.ToString(Value, StringFormat) : Utils.ToStringEx(Value);
        }

        protected override void ViewToValue()
        {
            double v;
            Value = CheckForSpecialValues(Text, out v) ? Utils.MakeInRange(v, Min, Max) : Utils.MakeInRange(Utils.ToDouble(Text, Value), Min, Max);
            RefreshView();
        }

        protected override void BorderValuesChanged()
        {
            Value = Utils.MakeInRange(Value, Min, Max);
            RefreshView();
        }
    }
}
