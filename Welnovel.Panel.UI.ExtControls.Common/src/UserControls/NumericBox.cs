using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Welnovel.Panel.UI.ExtControls.Common.UserControls
{
     /// <summary>
     /// Поле ввода числа: Value показывается в формате Format и читается обратно как double (IsDouble)
     /// или int; пустой текст даёт значение NullValue
     /// </summary>
     [ContentProperty("Value")]
     public class NumericBox : TextBox
     {
          /// <summary>
          /// Set while Text or Value is being written from the other side, so the two change
          /// handlers do not feed back into each other.
          /// </summary>
          private bool _showing;

          /// <summary>
          /// Changes to Value or Format reformat Text. Changes to IsDouble or NullValue take effect
          /// only at the next change.
          /// </summary>
          public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object),
               typeof(NumericBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ShowValue));

          public object Value
          {
               get { return GetValue(ValueProperty); }
               set { SetValue(ValueProperty, value); }
          }

          public static readonly DependencyProperty IsDoubleProperty = DependencyProperty.Register("IsDouble", typeof(bool),
               typeof(NumericBox), new PropertyMetadata(false));

          public bool IsDouble
          {
               get { return (bool)GetValue(IsDoubleProperty); }
               set { SetValue(IsDoubleProperty, value); }
          }

          public static readonly DependencyProperty NullValueProperty = DependencyProperty.Register("NullValue", typeof(string),
               typeof(NumericBox), new PropertyMetadata(null));

          public string NullValue
          {
               get { return (string)GetValue(NullValueProperty); }
               set { SetValue(NullValueProperty, value); }
          }

          public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string),
               typeof(NumericBox), new PropertyMetadata(null, ShowValue));

          public string Format
          {
               get { return (string)GetValue(FormatProperty); }
               set { SetValue(FormatProperty, value); }
          }

          private static void ShowValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
          {
               var box = (NumericBox)d;
               if (box._showing)
                    return;
               box._showing = true;
               var formattable = box.Value as IFormattable;
               // Null shows NullValue. A value of 3.14159 with Format "F2" shows "3.14", using the
               // current culture's decimal separator.
               box.Text = box.Value == null
                    ? box.NullValue
                    : formattable != null ? formattable.ToString(box.Format, CultureInfo.CurrentCulture) : box.Value.ToString();
               box._showing = false;
          }

          protected override void OnTextChanged(TextChangedEventArgs e)
          {
               base.OnTextChanged(e);
               if (_showing)
                    return;
               // Empty text parses NullValue instead, so clearing the box sets Value to that
               // number if it parses.
               var text = string.IsNullOrEmpty(Text) ? NullValue : Text;
               double doubleValue;
               int intValue;
               // Keeps ShowValue from rewriting Text while the user types.
               _showing = true;
               // Text that does not parse leaves Value as it was. Otherwise Value is boxed as a
               // double or an int according to IsDouble.
               if (IsDouble && double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out doubleValue))
                    Value = doubleValue;
               else if (!IsDouble && int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out intValue))
                    Value = intValue;
               _showing = false;
          }
     }
}
