/*
 * Abstract read-only TextBlock that shows a single value of T formatted by a DigitFormat, with the
 * text produced by the derived RefreshView and OnDependencyPropertyChanged. Changes to Format,
 * StringFormat, Value and ZeroValueText all go to OnDependencyPropertyChanged; a Format change
 * first re-points the weak PropertyChanged subscription at the new format. Edits inside the
 * current format come back through ReceiveWeakEvent, which calls RefreshView.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Controls.Common
{
  public abstract class FormatedTextBlock<T> : TextBlock, IWeakEventListener
  {
    /// <summary>
    /// The default format is created once at registration and shared by every block that sets none.
    /// </summary>
    public static readonly DependencyProperty FormatProperty =
      DependencyProperty.Register("Format", typeof(DigitFormat), typeof(FormatedTextBlock<T>),
                                  new UIPropertyMetadata(DigitFormat.DefaultFormat, PropChanged));
    public static readonly DependencyProperty StringFormatProperty =
      DependencyProperty.Register("StringFormat", typeof(string), typeof(FormatedTextBlock<T>), new UIPropertyMetadata(null, PropChanged));

    public static readonly DependencyProperty ValueProperty =
      DependencyProperty.Register("Value", typeof(T), typeof(FormatedTextBlock<T>), new UIPropertyMetadata(default(T), PropChanged));

    /// <summary>
    /// Stored and forwarded like the other properties; how it appears is left to derived classes.
    /// </summary>
    public static readonly DependencyProperty ZeroValueTextProperty =
DependencyProperty.Register("ZeroValueText", typeof(string), typeof(FormatedTextBlock<T>), new FrameworkPropertyMetadata(null, PropChanged));

    protected FormatedTextBlock()
    {
      // Calls the derived RefreshView before the derived constructor body has run, while Value
      // still holds default(T).
      RefreshView();
      SubscribeFormatChange();
    }

    protected abstract void OnDependencyPropertyChanged(string name);
    protected abstract void RefreshView();

    public DigitFormat Format
    {
      get
      {
        var result = (DigitFormat)GetValue(FormatProperty);
        // Never null: a cleared Format reads as a fresh DefaultFormat each time.
        return result ?? DigitFormat.DefaultFormat;
      }
      set
      {
        SetValue(FormatProperty, value);
      }
    }

    public string StringFormat
    {
      get
      {
        return (string)GetValue(StringFormatProperty);
      }
      set
      {
        SetValue(StringFormatProperty, value);
      }
    }

    public T Value
    {
      get
      {
        return (T)GetValue(ValueProperty);
      }
      set
      {
        SetValue(ValueProperty, value);
      }
    }

    public string ZeroValueText
    {
      get { return (string)GetValue(ZeroValueTextProperty); }
      set { SetValue(ZeroValueTextProperty, value); }
    }

    protected static void PropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var obj = (FormatedTextBlock<T>)d;
      if (e.Property.Name == "Format")
      {
        obj.SubscribeFormatChange();
      }
      
      obj.OnDependencyPropertyChanged(e.Property.Name);
    }

    private void SubscribeFormatChange()
    {
      if (Format == null)
      {
        return;
      }

      // Remove-then-add keeps one registration on the current format; the weak manager lets this
      // block be collected while the format lives on.
      PropertyChangedEventManager.RemoveListener(Format, this, string.Empty);
      PropertyChangedEventManager.AddListener(Format, this, string.Empty);
    }

    public bool ReceiveWeakEvent(Type managerType, Object sender, EventArgs e)
    {
      RefreshView();

      return true;
    }
  }
}
