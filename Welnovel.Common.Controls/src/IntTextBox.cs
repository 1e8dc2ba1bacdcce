/*
 * Edits an integer. Typed text is parsed with the current Value as fallback and clamped to
 * Min..Max. The text is then reformatted through Format when Rounded, or through ToStringEx with
 * StringFormat otherwise.
 */
namespace Welnovel.Controls.Common
{
    public class IntTextBox : DigitTextBox<int>
    {
        protected override void OnDependencyPropertyChanged(string name)
        {
            RefreshView();
        }

        protected override void RefreshView()
        {
            Text = Rounded ? Format.ToString(Value, StringFormat) : Utils.ToStringEx(Value, StringFormat);
        }

        protected override void ViewToValue()
        {
            Value = (int)Utils.MakeInRange(Utils.ToInt(Text, Value), Min, Max);
            RefreshView();
        }

        protected override void BorderValuesChanged()
        {
            Value = (int)Utils.MakeInRange(Value, Min, Max);
            RefreshView();
        }
    }
}
