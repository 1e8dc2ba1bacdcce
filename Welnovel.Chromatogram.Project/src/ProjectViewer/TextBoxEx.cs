/*
 * Text box for in-place editing whose Visible property drives its own Visibility. Becoming visible
 * records the current text, takes focus and selects all. Escape restores the recorded text, and
 * Return pushes Text to its binding source at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Chromatogram.Project.ProjectViewer
{
  public class TextBoxEx : TextBox
  {
    public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible",typeof (Visibility),typeof (TextBoxEx), new PropertyMetadata(Visibility.Hidden, Changed));

    private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((TextBoxEx) d).CheckFocus();
    }

    private string startText;

    public Visibility Visible
    {
      get { return (Visibility) GetValue(VisibleProperty); }
      set { SetValue(VisibleProperty, value); }
    }

    private void CheckFocus()
    {
      Visibility = Visible;
      PreviewKeyDown -= TextBoxEx_PreviewKeyDown;
      // Removing before adding keeps exactly one key handler attached however often Visible
      // changes.
      PreviewKeyDown += TextBoxEx_PreviewKeyDown;
      if (Visible == Visibility.Visible)
      {
        startText = Text;
        Focus();
        SelectAll();
      }
    }

    private void TextBoxEx_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        Text = startText;
        return;
      }
      if (e.Key == Key.Return)
      {
        // Needed because a TextBox Text binding by default updates its source only on lost focus.
        var bindingExpression = GetBindingExpression(TextProperty);
        if(bindingExpression != null)
          bindingExpression.UpdateSource();
      }
    }
  }
}
