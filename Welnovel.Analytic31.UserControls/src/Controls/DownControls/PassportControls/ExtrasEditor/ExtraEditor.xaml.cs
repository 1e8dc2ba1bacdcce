/*
 * Picks and hosts an editor for one Extra. Setting Extra chooses a control from the exact runtime
 * type of its Value: a SpecialTextBox for string, a DoubleTextBox for double, a DateTimePicker for
 * DateTime, and a TextBlock for anything else. Each control is bound two-way to that Value and
 * exposed through Control, with PropertyChanged, for the XAML to display. A null Extra or a null
 * Value clears Control. The delete button raises Delete with the current Extra, and the setup
 * button opens a popup.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.ExtrasEditor
{
    public partial class ExtraEditor : INotifyPropertyChanged
    {
        public ExtraEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with a null default, so Caption stays null until the XAML or an owner sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof (string), typeof (ExtraEditor), new PropertyMetadata(null));

        public string Caption
        {
            get { return (string) GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        private Extra _extra;
        /// <summary>
        /// The setter rebuilds Control before raising "Extra", so a "Control" notification arrives
        /// first and listeners of "Extra" already see the matching editor.
        /// </summary>
        public Extra Extra
        {
            get { return _extra; }
            set
            {
                _extra = value;
                MakeDefaultAction();
                OnPropertyChanged(@"Extra");
            }
        }

        /// <summary>
        /// Types are matched exactly, not by assignability. For example, an int Value of 5 is
        /// neither string, double nor DateTime, so it gets a TextBlock rather than a numeric
        /// editor.
        /// </summary>
        private void MakeDefaultAction()
        {
            var test = Extra;
            if (test == null || test.Value == null)
            {
                Control = null;
                return;
            }

            var type = Extra.Value.GetType();
            if (type == typeof(string))
            {
                Control = CreateTextBox(test);
            }
            else if (type == typeof(double))
            {
                Control = CreateDoubleTextBox(test);
            }
            else if (type == typeof(DateTime))
            {
                Control = CreateDateTimeControl(test);
            }
            else
            {
                Control = CreateTextBlock(test);
            }
        }

        private TextBlock CreateTextBlock(Extra extra)
        {
            var text = new TextBlock();
            BindingOperations.SetBinding(text, TextBlock.TextProperty, GetBinding(extra));
            return text;
        }
        private TextBox CreateTextBox(Extra extra)
        {
            var textBox = new Welnovel.Controls.Common.SpecialTextBox();
            BindingOperations.SetBinding(textBox, TextBox.TextProperty, GetBinding(extra));
            return textBox;
        }
        private Welnovel.Controls.Common.DoubleTextBox CreateDoubleTextBox(Extra extra)
        {
            var textBox = new Welnovel.Controls.Common.DoubleTextBox();
            BindingOperations.SetBinding(textBox, Welnovel.Controls.Common.DoubleTextBox.ValueProperty, GetBinding(extra));
            return textBox;
        }
        private Welnovel.Analytic31.UserControls.SpecialControls.DateTimePicker CreateDateTimeControl(Extra extra)
        {
            var picker = new Welnovel.Analytic31.UserControls.SpecialControls.DateTimePicker();
            BindingOperations.SetBinding(picker, Welnovel.Analytic31.UserControls.SpecialControls.DateTimePicker.DateTimeProperty, GetBinding(extra));
            return picker;
        }

        private Binding GetBinding(Extra extra)
        {
            // The binding has an explicit Source, so it ignores the DataContext. The
            // PropertyChanged trigger writes each edit back to Extra.Value as it happens rather
            // than on lost focus.
            return new Binding("Value") { Source = extra, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
        }

        private object _control;
        /// <summary>
        /// Typed as object so it can hold any of the four element kinds, or null when there is
        /// nothing to edit.
        /// </summary>
        public object Control
        {
            get { return _control; }
            set 
            { 
                _control = value;
                OnPropertyChanged(@"Control");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event Action<Extra> Delete;

        /// <summary>
        /// The handler receives the current Extra, which is null if Extra was never set.
        /// </summary>
        protected void OnDelete()
        {
            var handler = Delete;
            if (handler != null)
            {
                handler(Extra);
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OnDelete();
        }

        private void btnSetup_Click(object sender, RoutedEventArgs e)
        {
            // StaysOpen false lets a click outside the popup close it again.
            popUp.IsOpen = true;
            popUp.StaysOpen = false;
        }
    }
}
