/*
 * A Grid that shows an int array as comma-separated text in a star-width first column, with a
 * Button in an auto-width second column. Changing Value rebuilds the text. Each number goes
 * through Converter when one is set, and otherwise through its invariant-culture ToString. Setting
 * Converter alone does not refresh the text; the new converter takes effect on the next Value
 * change.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Controls.Common
{
  public class IntArrayTextBlock : Grid
  {
    private readonly TextBlock _textBlock = new TextBlock();
    private readonly Button _button = new Button();

    public IntArrayTextBlock()
    {
      this.ColumnDefinitions.Add(new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)});
      this.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});

      this.Children.Add(_textBlock);
      // Only the button gets an explicit column; the text block stays in column 0 by default.
      SetColumn(_button, 1);
      this.Children.Add(_button);

    }


    #region Converter

    public static readonly DependencyProperty ConverterProperty =
      DependencyProperty.Register("Converter",
        typeof(Converter<int, string>),
        typeof(IntArrayTextBlock),
        new PropertyMetadata(null));

    public Converter<int, string> Converter
    {
      get => (Converter<int, string>)GetValue(ConverterProperty);
      set => SetValue(ConverterProperty, value);
    }
    #endregion

    #region Value

    public static readonly DependencyProperty ValueProperty =
      DependencyProperty.Register("Value",
                                  typeof(int[]),
                                  typeof(IntArrayTextBlock),
                                  new PropertyMetadata(null, ValueChanged));

    private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var ui = (IntArrayTextBlock)d;
      ui.RefreshView();
    }

    public int[] Value
    {
      get => (int[])GetValue(ValueProperty);
      set => SetValue(ValueProperty, value);
    }

    private void RefreshView()
    {
      _textBlock.Text = IntArrayToString(Value);
    }

    #endregion

    #region Преобразование массива чисел в строку для показа

    private string IntArrayToString(int[] value)
    {
      // A null array shows as empty text.
      if (value == null)
      {
        return string.Empty;
      }

      var converter = Converter;

      var result = new System.Text.StringBuilder();
      foreach (int intData in value)
      {
        // Without a converter, numbers are formatted the same way under any UI culture.
        string s = converter == null ? intData.ToString(CultureInfo.InvariantCulture) : converter(intData);
        result.Append(s);
        result.Append(", ");
      }


      // The trailing ", " is cut off: [1, 2] builds "1, 2, " (length 6) and ToString(0, 4) gives
      // "1, 2". An empty array leaves the builder at length 0 and yields empty text.
      return result.Length == 0 ? string.Empty : result.ToString(0, result.Length - 2);
    }
    #endregion
  }
}
