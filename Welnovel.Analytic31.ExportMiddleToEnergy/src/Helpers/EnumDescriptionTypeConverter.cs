/*
 * WPF value converters plus an enum-description helper. DateTimePickerConverter saves the time of
 * day in Convert and reapplies it in ConvertBack, so both calls share the _time field and Convert
 * must run first. EnumToCollectionConverter turns an enum value into all its type's members paired
 * with their Description texts, via EnumHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Analytic31.ExportMiddleToEnergy.Helpers
{
    public class DateTimePickerConverter : IValueConverter
    {
        private readonly IFormatProvider _culture = new CultureInfo("ru-RU", true);
        /// <summary>
        /// Zero, meaning midnight, until Convert runs with a non-null value.
        /// </summary>
        private TimeSpan _time;

        /// <summary>
        /// Only records the time of day and passes the value through unchanged; a null value
        /// passes through.
        /// </summary>
        public object Convert(
            object value
            , Type targetType
            , object parameter
            , CultureInfo culture)
        {
            if (value == null) return null;
            DateTime dateValue = DateTime.Parse(value.ToString(), _culture);
            _time = dateValue.TimeOfDay;

            return value;
        }

        public Object ConvertBack(
            object value
            , Type targetType
            , Object parameter
            , CultureInfo culture)
        {
            if (value == null) return null;
            var date = DateTime.Parse(value.ToString(), CultureInfo.CreateSpecificCulture("ru-RU"));
            // Takes the date from the incoming value and hours, minutes and seconds from the last
            // Convert: a picked day plus a saved 14:30:15 gives that day at 14:30:15, without
            // milliseconds.
            return new DateTime(date.Year, date.Month, date.Day, _time.Hours, _time.Minutes, _time.Seconds);
        }
    }

    [ValueConversion(typeof(Enum), typeof(IEnumerable<KeyValuePair<string, string>>))]

    public class EnumToCollectionConverter : MarkupExtension, IValueConverter

    {
        public Object Convert(
            Object value
            , Type targetType
            , Object parameter
            , CultureInfo culture)
        {
            // Only the value's type is used; a null value throws at GetType, and a non-enum throws
            // ArgumentException.
            return EnumHelper.GetAllValuesAndDescriptions(value.GetType());
        }

        public Object ConvertBack(
            Object value
            , Type targetType
            , Object parameter
            , CultureInfo culture)
        {
            /* Not Implemented */
            return null;
        }

        /// <summary>
        /// Returning itself lets XAML use the converter directly as a markup extension.
        /// </summary>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    public static class EnumHelper
    {
        public static string Description(this Enum value)
        {
            // The field is found by the name ToString gives, so only named members resolve;
            // without a DescriptionAttribute the result is empty.
            var enumerable = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (enumerable.Any())
            {
                return (enumerable.First() as DescriptionAttribute).Description;
            }

            return string.Empty;
        }

        public static IEnumerable<KeyValuePair<object, string>> GetAllValuesAndDescriptions(Type t)
        {
            if (!t.IsEnum)
                throw new ArgumentException($"{nameof(t)} должен быть типа enum");

            // Each call builds a new list; for ConcentrationUnit it holds two pairs in value
            // order.
            return Enum.GetValues(t).Cast<Enum>().Select((e) => new KeyValuePair<object, string>(e, e.Description())).ToList();
        }
    }
}
