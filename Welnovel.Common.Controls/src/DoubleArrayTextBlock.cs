/*
 * Shows a double array as text built by Utils.ToStringEx from Value, Format and StringFormat,
 * rebuilt on every dependency property change.
 */
namespace Welnovel.Controls.Common
{
  public class DoubleArrayTextBlock : FormatedArrayTextBlock<double>
  {
    protected override void OnDependencyPropertyChanged(string name)
    {
      RefreshView();
    }

    protected override void RefreshView()
    {
      Text = Utils.ToStringEx(Value, Format, StringFormat);
    }
  }
}
