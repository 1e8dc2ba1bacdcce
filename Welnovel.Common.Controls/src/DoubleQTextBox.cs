/*
 * Edits a nullable double. Empty text and NullValueText both map to null through the
 * special-values table, and a null value is shown as NullValueText. Typed text is matched against
 * special values first, then parsed with the current Value as fallback, and then clamped to
 * Min..Max.
 */
namespace Welnovel.Controls.Common
{
    public class DoubleQTextBox : DigitTextBox<double?>
    {
        private string _nullValueText;

        public DoubleQTextBox()
        {
            Utils.FillDefaultBoxValues((key, value) => AddToSpecialValues(key, value));
            // Registering the empty string means clearing the box sets Value to null.
            AddToSpecialValues(string.Empty, null);
            _nullValueText = "";
        }

        public string NullValueText
        {
            get { return _nullValueText; }
            set
            {
                _nullValueText = value;
                // The new text is added as a null marker, and earlier texts are not removed here.
                AddToSpecialValues(value, null);
                RefreshView();
            }
        }

        protected override void OnDependencyPropertyChanged(string name)
        {
            RefreshView();
        }

        protected override void RefreshView()
        {
            // Any empty formatted result is replaced by NullValueText.
            var t = Rounded ? Format.ToString(Value, StringFormat) : Utils.ToStringEx(Value, string.Empty);
            Text = string.IsNullOrEmpty(t) ? NullValueText : t;
        }

        protected override void ViewToValue()
        {
            double? v;
            Value = CheckForSpecialValues(Text, out v) ? Utils.MakeInRange(v, Min, Max) : Utils.MakeInRange(Utils.ToDoubleQ(Text, Value), Min, Max);
            RefreshView();
        }

        protected override void BorderValuesChanged()
        {
            Value = Utils.MakeInRange(Value, Min, Max);
            RefreshView();
        }
    }
}
