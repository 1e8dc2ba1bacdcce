/*
 * Registers attached properties on a DataGrid and its columns. The grid gets a results object and
 * an updated flag, and each column gets a result type, a custom handler and a filter delegate,
 * each behind a Get/Set pair over GetValue/SetValue. It also supplies reflection-based extension
 * methods that read or write the value at the end of a dotted property path. The string overloads
 * split the path on '.' and pass the segments on. The sequence overloads consume one segment per
 * recursive call, stepping into one item of a collection when the segment carries a bracketed
 * index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.DataGridHelper
{
    /// <summary>
    /// DataGrid属性附加类
    /// </summary>
    public static class DataGridHelper
    {
        public static void SetResults(this DataGrid element, DataGridResults value)
        {
            element.SetValue(ResultsProperty, value);
        }

        /// <summary>
        /// 获取附加属性值
        /// </summary>
        /// <param name="element">DataGrid</param>
        /// <returns></returns>
        public static DataGridResults GetResults(DataGrid element)
        {
            // The cast yields null on a grid where Results was never set, since the registered
            // default is null.
            return (DataGridResults)element.GetValue(ResultsProperty);
        }

        /// <summary>
        /// 是否自动求值结果
        /// </summary>
        public static readonly DependencyProperty ResultsProperty =
            DependencyProperty.RegisterAttached(
            "Results", typeof(DataGridResults), typeof(DataGridHelper), new PropertyMetadata(null));

        /// <summary>
        /// 将值作为 DependencyObject 的附加属性进行设置
        /// 求值类型
        /// </summary>
        /// <param name="column"></param>
        /// <param name="value"></param>
        public static void SetResultType(this DataGridColumn column, DataGridResultType value)
        {
            column.SetValue(ResultTypeProperty, value);
        }

        /// <summary>
        /// 获取附加属性值
        /// </summary>
        /// <param name="column">DataGridColumn</param>
        /// <returns></returns>
        public static DataGridResultType GetResultType(this DataGridColumn column)
        {
            // Columns without a set value report DataGridResultType.None, the registered default.
            return (DataGridResultType)column.GetValue(ResultTypeProperty);
        }

        /// <summary>
        /// 是否求值
        /// </summary>
        public static readonly DependencyProperty ResultTypeProperty =
            DependencyProperty.RegisterAttached(
            "ResultType", typeof(DataGridResultType), typeof(DataGridHelper), new PropertyMetadata(DataGridResultType.None));

        /// <summary>
        /// 将值作为 DependencyObject 的附加属性进行设置
        /// 自定义计算公式
        /// </summary>
        /// <param name="column"></param>
        /// <param name="value"></param>
        public static void SetResultHandler(this DataGridColumn column, ResultHandler value)
        {
            column.SetValue(ResultHandlerProperty, value);
        }

        /// <summary>
        /// 获取附加属性值
        /// </summary>
        /// <param name="column">DataGridColumn</param>
        /// <returns></returns>
        public static ResultHandler GetResultHandler(DataGridColumn column)
        {
            // Null unless a handler was attached to this column.
            return (ResultHandler)column.GetValue(ResultHandlerProperty);
        }

        /// <summary>
        /// 自定义计算公式
        /// </summary>
        public static readonly DependencyProperty ResultHandlerProperty =
            DependencyProperty.RegisterAttached(
            "ResultHandler", typeof(ResultHandler), typeof(DataGridHelper), new PropertyMetadata(null));

        /// <summary>
        /// 将值作为 DependencyObject 的附加属性进行设置
        /// 过滤函数
        /// </summary>
        /// <param name="column"></param>
        /// <param name="value"></param>
        public static void SetFilter(DataGridColumn column, FilterDelegate value)
        {
            column.SetValue(FilterProperty, value);
        }

        /// <summary>
        /// 获取附加属性值
        /// </summary>
        /// <param name="column">DataGridColumn</param>
        /// <returns></returns>
        public static FilterDelegate GetFilter(DataGridColumn column)
        {
            // Null for a column with no filter attached, so invoking the result needs a null test.
            return (FilterDelegate)column.GetValue(FilterProperty);
        }

        /// <summary>
        /// 过滤函数
        /// </summary>
        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.RegisterAttached(
            "Filter", typeof(FilterDelegate), typeof(DataGridHelper), new PropertyMetadata(null));

        /// <summary>
        /// 将值作为 DependencyObject 的附加属性进行设置
        /// 是否已更新
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetIsUpdated(DataGrid element, bool value)
        {
            element.SetValue(IsUpdatedProperty, value);
        }

        /// <summary>
        /// 获取附加属性值
        /// </summary>
        /// <param name="element">DataGrid</param>
        /// <returns></returns>
        public static bool GetIsUpdated(DataGrid element)
        {
            // A grid that never had the flag set reads false.
            return (bool)element.GetValue(IsUpdatedProperty);
        }

        /// <summary>
        /// 是否已更新
        /// </summary>
        public static readonly DependencyProperty IsUpdatedProperty =
            DependencyProperty.RegisterAttached(
            "IsUpdated", typeof(bool), typeof(DataGridHelper), new PropertyMetadata(false));

        /// <summary>
        /// 通过属性链 获取属性值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="pathArray">属性链</param>
        /// <returns>属性值</returns>
        public static Object GetValue(this object source, IEnumerable<string> pathArray)
        {
            // A null source or path yields null; a null collection item reached by an index also
            // ends here on the next recursive call.
            if (source == null || pathArray == null) { return null; }
            int pathCount = pathArray.Count();
            if (pathCount == 0) { return null; }

            Type type = source.GetType();
            string path = pathArray.First();

            // A segment such as Values[1] is split at '[' into the property name and the rest;
            // only the text before ']' is parsed, and non-numeric text there makes int.Parse
            // throw.
            string[] indexArray = path.Split('[');
            int index = -1;
            if (indexArray.Count() > 1)
            {
                path = indexArray[0];
                // The index is stored one higher so the loop below can count down: for Values[1]
                // it is 2, the first item brings it to 1, the second to 0 and is returned, so
                // indices count from zero.
                index = int.Parse(indexArray[1].Split(']').First()) + 1;
            }

            // Looks up a public property by exact name; an unknown name returns null rather than
            // throwing.
            var property = type.GetProperty(path);
            if (property == null) { return null; }
            var propertyValue = property.GetValue(source, null);
            // Strings also implement IEnumerable, so a string property takes the collection
            // branches below rather than this one.
            IEnumerable iEnumerable = propertyValue as IEnumerable;
            if (iEnumerable == null)
            {
                if (pathCount == 1) { return propertyValue; }
                // Non-collection values recurse on the remaining segments; a null value ends the
                // walk with null.
                return propertyValue == null ? null : GetValue(propertyValue, pathArray.Skip(1));
            }
            if (index < 0)
            {
                // Without an index, a collection value is returned as is, whatever segments remain
                // after it.
                return iEnumerable != null ? propertyValue : null;
            }
            foreach (var item in iEnumerable)
            {
                index--;
                if (index <= 0)
                {
                    return pathCount == 1 ? item : GetValue(item, pathArray.Skip(1));
                }
            }
            // Reached when the collection has fewer items than the index needs.
            return null;
        }

        /// <summary>
        /// 通过属性链 获取属性值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="path">属性链 Children.Values[1].Value</param>
        /// <returns>属性值</returns>
        public static Object GetValue(this object source, string path)
        {
            // Example: "A.B[0].C" becomes the segments A, B[0] and C, each consumed by one
            // recursive call.
            return string.IsNullOrEmpty(path) ? null : GetValue(source, path.Split('.'));
        }

        /// <summary>
        /// 通过属性链 设置属性值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="pathArray">属性链</param>
        /// <param name="value">属性值</param>
        /// <returns>是否设置成功</returns>
        public static bool SetValue(this object source, IEnumerable<string> pathArray, object value)
        {
            // Mirrors the GetValue walk, but returns false instead of null at each dead end.
            if (source == null) { return false; }
            int pathCount = pathArray.Count();
            if (pathCount == 0) { return false; }
            Type type = source.GetType();
            string path = pathArray.First();
            string[] indexArray = path.Split('[');
            int index = -1;
            if (indexArray.Count() > 1)
            {
                path = indexArray[0];
                index = int.Parse(indexArray[1].Split(']').First()) + 1;
            }
            var property = type.GetProperty(path);
            if (property == null) { return false; }
            // On the last segment the property itself is assigned, so any bracketed index there is
            // ignored: a final Values[1] replaces the whole Values property.
            if (pathCount == 1)
            {
                property.SetValue(source, value, null);
                return true;
            }
            // Intermediate segments are only read; the assignment happens on the object reached by
            // the last recursion.
            var propertyValue = property.GetValue(source, null);
            IEnumerable iEnumerable = propertyValue as IEnumerable;
            if (iEnumerable == null)
            {
                // Recursion continues only through a non-null, non-enumerable value.
                return propertyValue != null && SetValue(propertyValue, pathArray.Skip(1), value);
            }
            if (index < 0)
            {
                // A collection in mid-path needs an index to go further, so without one the set
                // fails.
                return false;
            }
            foreach (var item in iEnumerable)
            {
                index--;
                if (index <= 0)
                {
                    // Counting works as in GetValue: for Values[0] the index is 1 and the first
                    // item is chosen.
                    return SetValue(item, pathArray.Skip(1), value);
                }
            }
            // The collection ran out before the indexed item.
            return false;
        }

        /// <summary>
        /// 通过属性链 设置属性值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="path">属性链 Children.Values[1].Value</param>
        /// <param name="value">属性值</param>
        /// <returns>是否设置成功</returns>
        public static bool SetValue(this object source, string path, object value)
        {
            // An empty or null path returns false without touching source.
            return string.IsNullOrEmpty(path) ? false : SetValue(source, path.Split('.'), value);
        }
    }
}
