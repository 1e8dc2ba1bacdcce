using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Analytic31.UserControls.SpecialControls
{
    /// <summary>
    /// Date picker for a DateTime value (passport fields): the chosen date keeps the value's time of day.
    /// </summary>
    public class DateTimePicker : DatePicker
    {
        public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register("DateTime", typeof(DateTime), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDateTimeChanged));

        public DateTime DateTime
        {
            get { return (DateTime)GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }

        private static void OnDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DateTimePicker)d;
            var value = (DateTime)e.NewValue;
            picker.SelectedDate = value == DateTime.MinValue ? (DateTime?)null : value.Date;
        }

        /// <summary>
        /// Writes the shown date into DateTime and on to the bound source (as the digit boxes' View2Value do).
        /// </summary>
        public void View2Value()
        {
            if (SelectedDate.HasValue)
                DateTime = SelectedDate.Value.Date + DateTime.TimeOfDay;
            var expression = BindingOperations.GetBindingExpression(this, DateTimeProperty);
            if (expression != null)
                expression.UpdateSource();
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            if (SelectedDate.HasValue && SelectedDate.Value != DateTime.Date)
                DateTime = SelectedDate.Value.Date + DateTime.TimeOfDay;
        }
    }
}
