/*
 * Element that exists only to host a binding. Applying a binding to Value with a DataContext set
 * lets code read the resolved result without a visual cell, and ValueType classifies that result.
 */
using System;
using System.Windows;

namespace Welnovel.Controls.Common
{
    public class ValueProvider : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(ValueProvider), new FrameworkPropertyMetadata (null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The checks run in order. Null counts as a string, and anything not matched, such as a
        /// long or a decimal, gives vtUnknown.
        /// </summary>
        public ValueType ValueType
        {
            get 
            {
                if (Value == null) return ValueType.vtString;
                if (Value is int) return ValueType.vtInt;
                if (Value is double) return ValueType.vtDouble;
                if (Value is DateTime) return ValueType.vtDateTime;
                if (Value is string) return ValueType.vtString;
                if (Value is Enum) return ValueType.vtEnum;
                if (Value is bool) return ValueType.vtBool;
                else
                    return ValueType.vtUnknown;
            }
        }

        public ValueProvider()
        {
        }
    }
}
