/*
 * Represents one colour condition for the brush selector: a normal and a warning brush, a target
 * Value and an optional binding template. When the item gets a data context, it rebuilds that
 * binding against the context and feeds the result into ControlValue. Each ControlValue change
 * recomputes IsFired by comparing values as strings, then raises StateChanged so the owner can
 * pick a brush again. An item with no binding counts as the default and is marked fired once it
 * has a context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.UI.Mnemo
{
    public class BrushItem: FrameworkElement, INotifyPropertyChanged
    {
        /// <summary>
        /// Receives the bound value; it is a dependency property so that the copied binding can
        /// target it and its change callback can drive IsFired.
        /// </summary>
        public static readonly DependencyProperty ControlValueProperty =
            DependencyProperty.Register(
                "ControlValue",
                typeof(object),
                typeof(BrushItem),
                new FrameworkPropertyMetadata(null, ControlValueChanged));

        private Brush _normalBrush;
        private Brush _warningBrush;

        public BrushItem()
        {
            DataContextChanged += SelfDataContextChanged;
        }

        private void SelfDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Binding is only a template. A fresh copy is made for each data context, with Source
            // set explicitly and one-way flow, because the item only reads the value.
            if (Binding != null)
            {
                var binding = new Binding
                {
                    Path = Binding.Path,
                    XPath = Binding.XPath,
                    Converter = Binding.Converter,
                    ConverterParameter = Binding.ConverterParameter,
                    ConverterCulture = Binding.ConverterCulture,
                    StringFormat = Binding.StringFormat,
                    FallbackValue = Binding.FallbackValue,
                    TargetNullValue = Binding.TargetNullValue,
                    Source = DataContext,
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                SetBinding(ControlValueProperty, binding);
            }
            else
            {
                // No template means no condition, so the item fires as soon as it has a context;
                // StateChanged is not raised on this path.
                IsFired = true;
            }
        }

        public object ControlValue
        {
            get { return GetValue(ControlValueProperty); }
            set { SetValue(ControlValueProperty, value); }
        }

        private static void ControlValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as BrushItem;
            if (control == null)
            {
                return;
            }

            // A null value leaves IsFired as it was but still raises StateChanged below.
            if (e.NewValue != null)
            {
                // For a collection, only its first element is compared; an empty collection yields
                // null.
                var value = e.NewValue is IEnumerable ? ((IEnumerable) e.NewValue).OfType<object>().FirstOrDefault() : e.NewValue;
                // Comparing as strings lets an int 1 from the data match a Value of "1" written in
                // XAML.
                control.IsFired = Equals(Convert.ToString(value), Convert.ToString(control.Value));
            }

            control.OnStateChanged();
        }

        /// <summary>
        /// Set only by the data context and value callbacks above; the owning control reads it when
        /// choosing its brush.
        /// </summary>
        public bool IsFired { get; private set; }

        public Brush NormalBrush
        {
            get { return _normalBrush; }
            set
            {
                _normalBrush = value;
                PropertyChanged.Raise(this, "NormalBrush");
            }
        }

        public Brush WarningBrush
        {
            get { return _warningBrush; }
            set
            {
                _warningBrush = value;
                PropertyChanged.Raise(this, "WarningBrush");
            }
        }

        public object Value { get; set; }

        public Binding Binding { get; set; }

        /// <summary>
        /// Raised after every ControlValue change; the owning brush control subscribes to it to
        /// reselect.
        /// </summary>
        public event EventHandler StateChanged;

        protected virtual void OnStateChanged()
        {
            var handler = StateChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
