/*
 * Abstract text box for editing an array of numbers of type T. Derived classes turn Value into
 * text in RefreshView and parse the text back into Value in ViewToValue. Text is written back to
 * Value when focus is lost or Return is pressed. The view is redrawn when focus is gained, when
 * Format is replaced, or when the Format object raises PropertyChanged, which arrives through a
 * weak event listener. A table of special words lets derived parsers map typed text to fixed
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Controls.Common
{
    public abstract class DigitArrayTextBox<T> : TextBox, IWeakEventListener
    {
        protected abstract void OnDependencyPropertyChanged(string name);

        /// <summary>
        /// Value, Min and Max bind two-way by default, so a binding with no explicit mode writes
        /// parsed input back to its source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T[]), typeof(DigitArrayTextBox<T>), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PropChanged)
        );

        public static readonly DependencyProperty MinProperty = DependencyProperty.Register(
            "Min", typeof(T), typeof(DigitArrayTextBox<T>), new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PropChanged)
        );

        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
            "Max", typeof(T), typeof(DigitArrayTextBox<T>), new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PropChanged)
        );

        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            "Format", typeof(DigitFormat), typeof(DigitArrayTextBox<T>), new UIPropertyMetadata(DigitFormat.DefaultFormat, PropChanged)
        );

        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register(
            "StringFormat", typeof(string), typeof(DigitArrayTextBox<T>), new UIPropertyMetadata(null, PropChanged)
        );


        public T[] Value
        {
            get { return (T[])GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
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
            // A null Format reads back as DigitFormat.DefaultFormat.
            get { return GetValue(FormatProperty) as DigitFormat ?? DigitFormat.DefaultFormat; }
            set { SetValue(FormatProperty, value); }
        }

        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }

        /// <summary>
        /// One change callback serves all five properties and dispatches by property name. Min and
        /// Max go to BorderValuesChanged. A new Format gets a PropertyChanged listener and the view
        /// is redrawn. Value and StringFormat go to OnDependencyPropertyChanged.
        /// </summary>
        private static void PropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var digit_text_box = (DigitArrayTextBox<T>)d;

            if (e.Property.Name == "Min" || e.Property.Name == "Max")
                digit_text_box.BorderValuesChanged();
            else
            if (e.Property.Name == "Format")
            {
                digit_text_box.SubscribeFormatChange();
                digit_text_box.RefreshView();
            }
            else
                digit_text_box.OnDependencyPropertyChanged(e.Property.Name);
        }

        private void SubscribeFormatChange()
        {
            if (Format == null) return;
            // Removing before adding keeps one listener per Format object if this runs again for
            // the same instance. The empty property name listens to changes of every property.
            PropertyChangedEventManager.RemoveListener(Format, this, string.Empty);
            PropertyChangedEventManager.AddListener(Format, this, string.Empty);
        }

        public bool SelectAllOnLoaded { get; set; }
        public bool SelectAllOnFocused { get; set; }
        public bool AlwaysRounded { get; set; }
        /// <summary>
        /// Rounded display applies whenever the box is not focused, when AlwaysRounded is set, or
        /// when StringFormat is exactly "FullWrite".
        /// </summary>
        protected bool Rounded { get { return !IsFocused || AlwaysRounded || StringFormat == "FullWrite"; } }

        /// <summary>
        /// Keys pass through Utils.ToLowerEx when added. Lookups pass the typed text through the
        /// same call and then Trim, so spaces around typed text are ignored.
        /// </summary>
        private Dictionary<string, T> _specialValues = new Dictionary<string, T>();

        protected DigitArrayTextBox()
        {
            // This runs from the base constructor, so the abstract RefreshView executes before any
            // derived constructor body has set that class's own fields.
            SubscribeFormatChange();

            RefreshView();
            InputScope = new InputScope { Names = { new InputScopeName { NameValue = InputScopeNameValue.Number } } };

            LostFocus += DigitTextBox_LostFocus;
            GotFocus += DigitTextBox_GotFocus;
            KeyDown += DigitTextBox_KeyDown;
            Loaded += DigitTextBox_Loaded;
            PreviewMouseDown += DigitTextBox_PreviewMouseDown;
        }

        /// <summary>
        /// With SelectAllOnFocused, the first click on an unfocused box only gives it focus.
        /// Marking the event handled stops the click from placing the caret, so the select-all done
        /// in GotFocus is kept.
        /// </summary>
        void DigitTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SelectAllOnFocused && !IsFocused)
            {
                Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The view is redrawn on focus because Rounded depends on IsFocused, so the text can
        /// change from its rounded form.
        /// </summary>
        void DigitTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            RefreshView();
            if (SelectAllOnFocused)
                SelectAll();
        }

        void DigitTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (SelectAllOnLoaded)
            {
                Focus();
                SelectAll();
            }
        }

        protected bool CheckForSpecialValues(string text, out T value)
        {
            value = default(T);

            var tv = Utils.ToLowerEx(text).Trim();

            if (_specialValues.ContainsKey(tv))
            {
                value = _specialValues[tv];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adding a key that already exists replaces its value instead of throwing.
        /// </summary>
        protected void AddToSpecialValues(string key, T value)
        {
            key = Utils.ToLowerEx(key);
            if (!_specialValues.ContainsKey(key))
                _specialValues.Add(key, value);
            else _specialValues[key] = value;
        }

        /// <summary>
        /// Return writes the typed text to Value without leaving the box.
        /// </summary>
        void DigitTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ViewToValue();
        }

        private void DigitTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ViewToValue();
        }

        protected abstract void RefreshView();
        protected abstract void ViewToValue();

        public void Value2View()
        {
            RefreshView();
        }

        public void View2Value()
        {
            ViewToValue();
        }

        /// <summary>
        /// Receives PropertyChanged from the Format object registered in SubscribeFormatChange and
        /// redraws the view. Returning true tells the manager the event was handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            RefreshView();
            return true;
        }

        protected abstract void BorderValuesChanged();
    }
}
