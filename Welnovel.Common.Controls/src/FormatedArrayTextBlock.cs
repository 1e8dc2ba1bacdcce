/*
 * Abstract read-only TextBlock that shows an array of T formatted by a DigitFormat, leaving the
 * text itself to derived classes through RefreshView and OnDependencyPropertyChanged. Every change
 * to Format, StringFormat or Value reaches OnDependencyPropertyChanged, and a Format change first
 * moves the weak PropertyChanged subscription to the new format. Edits made inside the current
 * format arrive through ReceiveWeakEvent and call RefreshView directly.
 */
namespace Welnovel.Controls.Common
{
  using System;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Controls;

  public abstract class FormatedArrayTextBlock<T> : TextBlock, IWeakEventListener
  {
    /// <summary>
    /// The default format is created once at registration and shared by every block that sets none.
    /// </summary>
    public static readonly DependencyProperty FormatProperty =
      DependencyProperty.Register("Format", typeof(DigitFormat), typeof(FormatedArrayTextBlock<T>),
                                  new UIPropertyMetadata(DigitFormat.DefaultFormat, PropChanged));
    public static readonly DependencyProperty StringFormatProperty =
      DependencyProperty.Register("StringFormat", typeof(string), typeof(FormatedArrayTextBlock<T>), new UIPropertyMetadata(null, PropChanged));

    public static readonly DependencyProperty ValueProperty =
      DependencyProperty.Register("Value", typeof(T[]), typeof(FormatedArrayTextBlock<T>), new UIPropertyMetadata(null, PropChanged));

    protected FormatedArrayTextBlock()
    {
      // Runs the derived RefreshView before the derived constructor body, while Value is still
      // null, so overrides must handle that.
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

    public T[] Value
    {
      get
      {
        return (T[])GetValue(ValueProperty);
      }
      set
      {
        SetValue(ValueProperty, value);
      }
    }

    protected static void PropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var obj = (FormatedArrayTextBlock<T>)d;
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

      // Remove before add so repeated calls leave one registration on this format; the empty name
      // covers all its properties.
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
