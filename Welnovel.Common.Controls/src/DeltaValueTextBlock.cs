/*
 * A text block that shows a double together with a Delta, both formatted by Format.ToString(Value,
 * Delta, StringFormat). When Value is exactly 0.0 and ZeroValueText is non-null, that text is
 * shown instead and the delta is not displayed. Any dependency property change rebuilds the text.
 */
using System.Windows;

namespace Welnovel.Controls.Common
{
  public class DeltaValueTextBlock: FormatedTextBlock<double>
  {
    public double Delta
    {
      get => (double)GetValue(DeltaProperty);
      set => SetValue(DeltaProperty, value);
    }

    #region Dependency Property

    /// <summary>
    /// Delta defaults to 0.0, binds two-way by default, and raises PropChanged on change.
    /// </summary>
    public static readonly DependencyProperty DeltaProperty =
      DependencyProperty.Register("Delta",
                                  typeof(double),
                                  typeof(DeltaValueTextBlock),
                                  new FrameworkPropertyMetadata(0.0,
                                                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                new PropertyChangedCallback(PropChanged)));

    #endregion

    /// <summary>
    /// The property name is ignored; every change triggers a full text rebuild.
    /// </summary>
    protected override void OnDependencyPropertyChanged(string name)
    {
      RefreshView();
    }

    protected override void RefreshView()
    {
      Text = Value == 0.0 && ZeroValueText != null ? ZeroValueText : 
        Format.ToString(Value, Delta, StringFormat);
    }
  }
}
