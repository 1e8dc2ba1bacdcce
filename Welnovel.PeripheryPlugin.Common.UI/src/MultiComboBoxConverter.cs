/*
 * ControlInfo pairs a generated label or editor with its parameter state. MultiComboBoxConverter
 * carries a multi-select combo box's selection to and from a list-valued stage property.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.PeripheryPlugin.Common.UI
{
    /// <summary>
    /// Control is set by MVHelper.CreateParameters. State is written by MethodViewer.Mark and read
    /// before a correction.
    /// </summary>
    public class ControlInfo: StateParameterInfo
    {
        public System.Windows.FrameworkElement Control
        {
            get; set;    
        }
    }

    public class MultiComboBoxConverter : IValueConverter
    {
        private static MultiComboBoxConverter _instance;
        public static MultiComboBoxConverter Instance
        {
            // Created on first access and reused afterwards.
            get { return _instance ?? (_instance = new MultiComboBoxConverter()); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values pass to the control unchanged.
            return value;
        }

        /// <summary>
        /// Creates the target type with the item count as constructor argument, then copies items
        /// by index. For example, a 3-item selection with target string[] yields a 3-element string
        /// array. A value that is not an IList yields an instance created with 0.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var list = value as IList;
            if (list == null)
                return Activator.CreateInstance(targetType, 0);
            var target = (IList)Activator.CreateInstance(targetType, list.Count);
            for (int j = 0; j < list.Count; j++)
                target[j] = list[j];
            return target;
        }
    }
}
