using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Controls.Common
{
  /// <summary>
  /// Text box for plain strings; with SelectOnLoaded the first click after Loaded selects the whole text,
  /// as the digit boxes do with SelectAllOnLoaded.
  /// </summary>
  public class SpecialTextBox : TextBox
  {
    private bool _justLoaded;

    public bool SelectOnLoaded { get; set; }

    public SpecialTextBox()
    {
      Loaded += SpecialTextBox_Loaded;
      GotFocus += SpecialTextBox_GotFocus;
      PreviewKeyDown += SpecialTextBox_PreviewKeyDown;
      PreviewMouseUp += SpecialTextBox_PreviewMouseUp;
    }

    void SpecialTextBox_Loaded(object sender, RoutedEventArgs e)
    {
      _justLoaded = true;
    }

    void SpecialTextBox_GotFocus(object sender, RoutedEventArgs e)
    {
      if (SelectOnLoaded && _justLoaded)
      {
        SelectAll();
      }
    }

    void SpecialTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      _justLoaded = false;
    }

    void SpecialTextBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      if (SelectOnLoaded && _justLoaded)
      {
        Focus();
        SelectAll();
        _justLoaded = false;
      }
    }
  }
}
