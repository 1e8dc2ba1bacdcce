/*
 * Abstract WPF text box for typing a value of type T, with bindable Value, Min, Max, Format,
 * StringFormat, EmptyTextValue and CorrectValue. Derived classes supply both directions:
 * RefreshView writes Value into the text and ViewToValue parses the text back, which runs on Enter
 * and on losing focus. Property changes pass through PropChanged to RefreshView,
 * BorderValuesChanged or the derived OnDependencyPropertyChanged, and a weak PropertyChanged
 * listener on the current DigitFormat redraws the text whenever that format is edited.
 * Special-value keys map chosen strings, including empty text, straight to a value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Controls.Common
{
  public abstract class DigitTextBox<T> : TextBox, IWeakEventListener
  {
    /// <summary>
    /// Changes are forwarded to OnDependencyPropertyChanged; this class records the empty-text
    /// special value only once, in the constructor.
    /// </summary>
    public static readonly DependencyProperty EmptyTextValueProperty =
      DependencyProperty.Register("EmptyTextValue", typeof(T), typeof(DigitTextBox<T>),
                                  new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PropChanged));

    public static readonly DependencyProperty MinProperty =
      DependencyProperty.Register("Min", typeof(T), typeof(DigitTextBox<T>), new FrameworkPropertyMetadata(default(T),PropChanged));

    public static readonly DependencyProperty MaxProperty =
      DependencyProperty.Register("Max", typeof(T), typeof(DigitTextBox<T>), new FrameworkPropertyMetadata(default(T),PropChanged));

    /// <summary>
    /// The default DigitFormat is created once at registration, so every box of this T without its
    /// own Format shares that one instance.
    /// </summary>
    public static readonly DependencyProperty FormatProperty =
      DependencyProperty.Register("Format", typeof(DigitFormat), typeof(DigitTextBox<T>),
                                  new UIPropertyMetadata(DigitFormat.DefaultFormat, PropChanged));
    
    public static readonly DependencyProperty StringFormatProperty =
      DependencyProperty.Register("StringFormat", typeof(string), typeof(DigitTextBox<T>), new UIPropertyMetadata(null, PropChanged));

    public static readonly DependencyProperty ValueProperty =
      DependencyProperty.Register("Value", typeof(T), typeof(DigitTextBox<T>), 
      new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PropChanged));

    public static readonly DependencyProperty CorrectValueProperty =
      DependencyProperty.Register("CorrectValue", typeof(bool?), typeof(DigitTextBox<T>),
      new FrameworkPropertyMetadata(null, PropChanged));
    
    private readonly Dictionary<string, T> _specialValues = new Dictionary<string, T>();

    /// <summary>
    /// RefreshView is abstract and runs here, before the derived constructor body, so overrides
    /// must not rely on state that constructor sets.
    /// </summary>
    protected DigitTextBox()
    {
      // At this point EmptyTextValue still holds its registered default, default(T).
      AddToSpecialValues(string.Empty, EmptyTextValue);

      SubscribeFormatChange();

      RefreshView();

      InputScope = new InputScope
      {
        Names = { new InputScopeName { NameValue = InputScopeNameValue.Number } }
      };

      LostFocus += DigitTextBoxLostFocus;
      GotFocus += DigitTextBox_GotFocus;
      KeyDown += DigitTextBoxKeyDown;
      Loaded += DigitTextBox_Loaded;
      PreviewMouseDown += DigitTextBox_PreviewMouseDown;
      PreviewMouseUp += DigitTextBox_PreviewMouseUp;
    }

    public T EmptyTextValue
    {
      get { return (T)GetValue(EmptyTextValueProperty); }
      set { SetValue(EmptyTextValueProperty, value); }
    }

    public T Min
    {
      get { return (T)GetValue(MinProperty); }
      set { SetValue(MinProperty, value); }
    }

    public T Max
    {
      get { return (T)GetValue(MaxProperty); }
      set { SetValue(MaxProperty, value); }
    }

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

    public bool? CorrectValue
    {
      get
      {
        return (bool?)GetValue(CorrectValueProperty);
      }
      set
      {
        SetValue(CorrectValueProperty, value);
      }
    }

    private static void PropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var textBox = (DigitTextBox<T>)d;

      // With CorrectValue true, Min, Max and CorrectValue changes go only to BorderValuesChanged;
      // when it is false or null they reach OnDependencyPropertyChanged like the rest. The new
      // value is read, so switching it off takes the second path.
      if (textBox.CorrectValue == true)
      {
        if (e.Property.Name == "Min" || e.Property.Name == "Max" || e.Property.Name == "CorrectValue")
        {
          textBox.BorderValuesChanged();
          return;
        }
      }

      // A new format needs a listener and a redraw; this change is not forwarded to
      // OnDependencyPropertyChanged.
      if (e.Property.Name == "Format")
      {
        textBox.SubscribeFormatChange();
        textBox.RefreshView();

        return;
      }

      textBox.OnDependencyPropertyChanged(e.Property.Name);

    }

    private void SubscribeFormatChange()
    {
      if (Format == null)
      {
        return;
      }

      // Removing first keeps a single registration on the current format when this runs
      // repeatedly; the empty name covers every property, and the weak manager does not keep this
      // box alive.
      PropertyChangedEventManager.RemoveListener(Format,this,string.Empty);
      PropertyChangedEventManager.AddListener(Format, this, string.Empty);
    }

    protected abstract void OnDependencyPropertyChanged(string name);
    protected abstract void RefreshView();
    protected abstract void ViewToValue();
    protected abstract void BorderValuesChanged();

    public bool SelectAllOnLoaded { get; set; }
    public bool SelectAllOnFocused { get; set; }

    public bool AlwaysRounded { get; set; }

    /// <summary>
    /// False only while the box has focus, unless AlwaysRounded is set or StringFormat is the
    /// literal "FullWrite"; GotFocus calls RefreshView so the text is redrawn when this flips.
    /// </summary>
    protected bool Rounded
    {
      get
      {
        return !IsFocused || AlwaysRounded || StringFormat == "FullWrite";
      }
    }

    void DigitTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      // The first click on an unfocused box only focuses it and is marked handled, so it neither
      // moves the caret nor undoes the select-all done in GotFocus.
      if (SelectAllOnFocused)
      {
        if (!IsFocused)
        {
          Focus();
          e.Handled = true;
        }
      }
    }

    void DigitTextBox_GotFocus(object sender, RoutedEventArgs e)
    {
      RefreshView();
      if (SelectAllOnFocused)
      {
        SelectAll();
      }

      // Once focus arrives by a route other than a click the first-click select-all no longer
      // applies.
      if (Mouse.LeftButton != MouseButtonState.Pressed && Mouse.RightButton != MouseButtonState.Pressed)
        _justLoaded = false;
    }

    /// <summary>
    /// Set on Loaded; cleared by a key press, by focus arriving with no mouse button held, or after
    /// the first select-all on mouse-up.
    /// </summary>
    private bool _justLoaded;

    void DigitTextBox_Loaded(object sender, RoutedEventArgs e)
    {
      _justLoaded = true;
    }

    void DigitTextBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      // Selects all on the first mouse-up after loading, and only once.
      if (SelectAllOnLoaded)
      {
        if (_justLoaded)
        {
          Focus();
          SelectAll();
          _justLoaded = false;
        }
      }
    }

    protected bool CheckForSpecialValues(string text, out T value)
    {
      value = default(T);

      // Lookup ignores case and surrounding spaces, so whitespace-only text matches the empty-text
      // entry.
      string key = Utils.ToLowerEx(text)
                        .Trim();

      if (_specialValues.ContainsKey(key))
      {
        value = _specialValues[key];
        return true;
      }

      return false;
    }

    protected void AddToSpecialValues(string key, T value)
    {
      // Keys are stored lower-cased so lookups ignore case; adding an existing key replaces its
      // value.
      key = Utils.ToLowerEx(key);

      if (!_specialValues.ContainsKey(key))
      {
        _specialValues.Add(key,value);
      }
      else
      {
        _specialValues[key] = value;
      }
    }

    private void DigitTextBoxKeyDown(object sender, KeyEventArgs e)
    {
      _justLoaded = false;

      if (e.Key == Key.Return)
      {
        ViewToValue();
      }
    }

    private void DigitTextBoxLostFocus(object sender, RoutedEventArgs e)
    {
      ViewToValue();
    }

    /// <summary>
    /// Public entry points that let outside code force either direction of the text/value sync.
    /// </summary>
    public void Value2View()
    {
      RefreshView();
    }

    public void View2Value()
    {
      ViewToValue();
    }

    #region ImplementIWeakEventListener
    /// <summary>
    /// Called by the weak event manager for any property change on the subscribed format; returning
    /// true reports the event handled.
    /// </summary>
    public bool ReceiveWeakEvent(Type managerType, Object sender, EventArgs e)
    {
      RefreshView();
    
      return true;
    }
    #endregion
  }
}
