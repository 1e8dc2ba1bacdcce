/*
 * Value converters for editing device parameters in the TestVacuum views. They turn RangeInfo into
 * bounds or a "min ... max" caption, hide ComboBox entries whose index a Param does not allow, and
 * format program values. They also route a Param to extended editor plugins, looked up first by
 * "DeviceId_ParamId" and then by the bare parameter id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.Common;
using Welnovel.Panel.Scheduler.Tasks.Events.Model;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.TestVacuum
{
    internal class ToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Collections other than string yield null instead of a conversion error. Strings and
            // numbers go through Convert.ToInt32, so "5" gives 5 and 2.6 rounds to 3.
            if (value is IEnumerable && !(value is string))
                return null;
            return System.Convert.ToInt32(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ChangeType(value, targetType);
        }
    }

    internal class InfoToMinConverter : ConverterBase<InfoToMinConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is RangeInfo info)
                return info.Minimum;
            // Without range info the lower bound is the smallest value a double can hold.
            return double.MinValue;
        }
    }

    internal class RangeInfoConverter : ConverterBase<RangeInfoConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is RangeInfo info))
                return null;
            // For example, Minimum 0 and Maximum 100 give "0 ... 100".
            return $"{info.Minimum} ... {info.Maximum}";
        }
    }

    internal class AllowableConverter : MultiConverterBase<AllowableConverter>
    {
        /// <summary>
        /// Expects the ComboBox item value first and the owning ComboBox second. Any missing piece
        /// leaves the item Visible, so filtering happens only when the ComboBox's DataContext is a
        /// Param with an AllowableValue.
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 2)
                return Visibility.Visible;
            var current = values[0];
            if (current == null)
                return Visibility.Visible;
            if (!(values[1] is ComboBox parent))
                return Visibility.Visible;
            if (!(parent.DataContext is Param param))
                return Visibility.Visible;
            if (param.AllowableValue == null)
                return Visibility.Visible;
            // AllowableValue may be a collection of indexes or a single index, and each one
            // becomes an int. A scalar 3 therefore allows only the fourth entry.
            var allowed = param.AllowableValue is IEnumerable enumerable
                ? enumerable.OfType<object>().Select(System.Convert.ToInt32).ToArray()
                : new[] { System.Convert.ToInt32(param.AllowableValue) };
            // The comparison uses the item's position in the ComboBox: with allowed [0, 2], the
            // entry at index 1 collapses. IndexOf returns -1 for an item not in Items, so such an
            // item collapses unless -1 is allowed.
            var index = parent.Items.IndexOf(current);
            return allowed.Any(v => v == index) ? Visibility.Visible : Visibility.Collapsed;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    internal class InfoToMaxConverter : ConverterBase<InfoToMaxConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is RangeInfo info)
                return info.Maximum;
            return double.MaxValue;
        }
    }

    internal class ProgValueConverter : MultiConverterBase<ProgValueConverter>
    {
        private const string Error = "Error";

        private const string Separator = " / ";

        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 2)
                return Error;
            if (!(values[1] is ProgInfo info))
                return Error;
            if (!(values[0] is IEnumerable enumerable))
                return Error;
            // OfType keeps only boxed double elements, and of those only indexes 0, 3, 6 and so on
            // are shown. Each is formatted with info.Format in the current culture. For example,
            // [1.5, 7.0, 8.0, 2.5, 9.0, 9.0] with Format "F1" gives "1.5 / 2.5".
            var device = enumerable.OfType<double>().ToArray();
            var result = new List<string>();
            for (var i = 0; i < device.Length; i += 3)
                result.Add(device[i].ToString(info.Format));
            return string.Join(Separator, result);
        }
    }

    internal class ExtEditCaptionConverter : MultiConverterBase<ExtEditCaptionConverter>
    {
        const string Default = "...";

        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Two bound values are required even though only the first, the Param, is read. With
            // fewer, the target keeps its current value.
            if (values.Length < 2)
                return Binding.DoNothing;
            if (!(values[0] is Param param))
                return Default;

            var editor = ExtEditPluginManager.Instance[param.Id.DeviceId + "_" + param.Id.ParamId]
                         ?? ExtEditPluginManager.Instance[param.Id.ParamId];
            if (editor == null)
                return Default;

            var result = editor.GetVisualValue(param);
            // A non-Param input, a missing editor or a null visual value all show "...".
            return result ?? Default;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { Binding.DoNothing, Binding.DoNothing };
        }
    }

    internal class SimpleExtEditConverter : ConverterBase<SimpleExtEditConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is Param param))
                return null;

            var editor = SimpleExtEditPluginManager.Instance[param.Id.DeviceId + "_" + param.Id.ParamId]
                         ?? SimpleExtEditPluginManager.Instance[param.Id.ParamId];
            // Returns the control built by the simple editor plugin, or null when neither the
            // device-qualified key nor the bare key has one.
            return editor?.GetEditor(param);
        }
    }
}
