/*
 * Provides a numeric text box for one field of an address editor. It holds an integer Value
 * clamped to 0..MaxValue and mirrors it into Text. Text is parsed back into Value when focus
 * leaves. Previous and Next link neighbouring boxes, and key-up handling moves focus between them
 * on separators, Backspace, arrows at the edges, or a third digit. Getting focus selects all the
 * text, so typing replaces the field.
 */
namespace Welnovel.Panel.PluginUiCommon.UserControls
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  internal class IpTextBox : TextBox
  {
    /// <summary>
    /// With the default of 0, any typed number is clamped to 0 until MaxValue is set.
    /// </summary>
    public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue",
      typeof (int),
      typeof (IpTextBox), new PropertyMetadata(0));

    /// <summary>
    /// Each change rewrites Text through ValueChanged.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
      typeof (int),
      typeof (IpTextBox),
      new FrameworkPropertyMetadata(0,
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChanged));

    /// <summary>
    /// Previous and Next may be null; navigation then stays in this box.
    /// </summary>
    public static readonly DependencyProperty PreviousProperty = DependencyProperty.Register("Previous",
      typeof (IpTextBox),
      typeof (IpTextBox), new PropertyMetadata(null));

    public static readonly DependencyProperty NextProperty = DependencyProperty.Register("Next",
      typeof (IpTextBox),
      typeof (IpTextBox), new PropertyMetadata(null));
    /// <summary>
    /// Each flag flips on every key-up of its arrow. A jump happens only on a press where the flag
    /// is set, and the caret must be at the edge.
    /// </summary>
    private bool _leftFlag;
    private bool _rightFlag;

    public IpTextBox()
    {
      // Asks for a number layout from on-screen keyboards.
      InputScope = new InputScope {Names = {new InputScopeName {NameValue = InputScopeNameValue.Number}}};

      GotFocus += IpTbxGotFocus;
      PreviewKeyUp += IpTbxPreviewKeyUp;
      PreviewMouseDown += IpTbxPreviewMouseDown;
      LostFocus += IpTbxLostFocus;
      Loaded += IpTbxLoaded;
    }

    public int MaxValue
    {
      get { return (int) GetValue(MaxValueProperty); }
      set { SetValue(MaxValueProperty, value); }
    }

    private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var self = d as IpTextBox;
      if (self == null)
        return;

      self.Text = e.NewValue.ToString();
    }

    public int Value
    {
      get { return (int) GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    public IpTextBox Previous
    {
      get { return (IpTextBox) GetValue(PreviousProperty); }
      set { SetValue(PreviousProperty, value); }
    }

    public IpTextBox Next
    {
      get { return (IpTextBox) GetValue(NextProperty); }
      set { SetValue(NextProperty, value); }
    }

    private void IpTbxLoaded(object sender, RoutedEventArgs e)
    {
      Text = Value.ToString();
    }

    /// <summary>
    /// Numeric text is clamped, for example 300 with MaxValue 255 becomes 255. Empty text becomes
    /// 0. Any other text keeps the old Value, and the last line then overwrites the text.
    /// </summary>
    private void IpTbxLostFocus(object sender, RoutedEventArgs e)
    {
      int tmp;

      if (int.TryParse(Text, out tmp))
        Value = ToRange(tmp, 0, MaxValue);
      else if (string.IsNullOrEmpty(Text))
        Value = 0;

      Text = Value.ToString();
    }

    private int ToRange(int value, int min, int max)
    {
      return value < min ? min : value > max ? max : value;
    }

    /// <summary>
    /// Marking the first click handled stops it from placing the caret, so the SelectAll from
    /// GotFocus survives.
    /// </summary>
    private void IpTbxPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (!IsFocused)
      {
        Focus();
        e.Handled = true;
      }
    }

    private void IpTbxGotFocus(object sender, RoutedEventArgs e)
    {
      SelectAll();
    }

    private void IpTbxPreviewKeyUp(object sender, KeyEventArgs e)
    {
      // Backspace in an empty box moves to Previous with the caret at its end.
      if (e.Key == Key.Back && Text.Length == 0)
      {
        PreviousControl(false);
        return;
      }

      switch (e.Key)
      {
        // A separator or Enter commits this box and moves to Next with its text selected.
        case Key.Decimal:
        case Key.OemPeriod:
        case Key.Enter:
        case Key.OemComma:
          e.Handled = true;
          IpTbxLostFocus(this, e);
          NextControl(true);
          break;
        case Key.Left:
          // With no Previous, the text is selected instead.
          if (CaretIndex == 0 && _leftFlag)
          {
            if (Previous == null)
              SelectAll();
            else
              PreviousControl(false);
          }
          _leftFlag = !_leftFlag;
          break;
        case Key.Right:
          if (CaretIndex == Text.Length && _rightFlag)
            NextControl(true);
          _rightFlag = !_rightFlag;
          break;
        default:
          // Runs on key-up, so Text already holds the new digit. Three digits advance to Next.
          if (Text.Length == 3 && ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)))
            NextControl(true);
          // After typing, a single Right at the end of the text is enough to jump.
          _rightFlag = true;
          break;
      }
    }

    private void NextControl(bool selected)
    {
      // A Hidden box can still take focus; only a Collapsed one is skipped.
      if (Next == null || Next.Visibility == Visibility.Collapsed)
        return;

      Next.Focus();

      // When selected is true, the selection made by GotFocus is kept. Otherwise the caret goes to
      // the start.
      if (selected)
        return;

      Next.SelectionLength = 0;
      Next.CaretIndex = 0;
    }

    private void PreviousControl(bool selected)
    {
      if (Previous == null || Previous.Visibility == Visibility.Collapsed)
        return;

      Previous.Focus();

      // When selected is false, the selection is cleared and the caret goes to the end of
      // Previous, so editing continues from there.
      if (selected)
        return;

      Previous.SelectionLength = 0;
      Previous.CaretIndex = Previous.Text.Length;
    }
  }
}
