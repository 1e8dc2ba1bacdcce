/*
 * Base for multi-value converters. Derived classes supply Convert, and the guards below reject
 * input that the bindings have not yet resolved. ConvertBack throws unless overridden.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public abstract class MultiValueConverter : IMultiValueConverter
    {
        public abstract object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture);

        /// <summary>
        /// Returns false for a null array or any UnsetValue; an empty array passes.
        /// </summary>
        protected bool MakeStandartCheck(object[] values)
        {
            if (values == null)
            {
                return false;
            }

            if
            (
                values.Any
                (
                    a =>
                    a == DependencyProperty.UnsetValue
                )
            )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks only the first count items, so later items may be unset, e.g. three values with
        /// count 2 pass if the first two are set.
        /// </summary>
        protected bool MakeStandartCheck(object[] values, int count)
        {
            if (values == null)
            {
                return false;
            }

            if (values.Length < count)
            {
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                if (values[i] == DependencyProperty.UnsetValue)
                {
                    return false;
                }
            }

            return true;
        }

        public virtual object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
