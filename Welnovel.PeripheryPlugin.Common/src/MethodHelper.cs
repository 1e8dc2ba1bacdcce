/*
 * Renders a method's active stages as readable text, reading each stage's public properties
 * through reflection, and sorts property types into a small ValueType set used for that rendering.
 * MethodToString writes each stage title, then one tab-indented "caption : value" line per
 * property. Only readable, writable, browsable, non-Hide properties of bool, enum, int, array or
 * double type are listed, ordered by PropertyOrderAttribute. The type check compares full type
 * names with constant strings and tries the base type when the declared type does not match.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text;
using System;
using Welnovel.Controls.Common;

namespace Welnovel.PeripheryPlugin.Common
{
    public static class MethodHelper
    {
        public const string IntType = "System.Int32";
        public const string ArrayType = "System.Array";
        public const string DoubleType = "System.Double";
        public const string BoolType = "System.Boolean";
        public const string EnumType = "System.Enum";

        public static string MethodToString(BasePeripheryMethod method)
        {
            if (method == null) return string.Empty;

            var text = new StringBuilder();

            // Stages with IsActive false are left out entirely.
            var stages = method.Stages.Where(a => a.IsActive).ToArray();

            foreach (var stage in stages)
            {
                var title = stage.Title;
                if (!string.IsNullOrEmpty(title))
                {
                    text.AppendLine(title);
                }
                var type = stage.GetType();

                // Properties without PropertyOrder get 0. OrderBy is stable, so equal orders keep
                // reflection order.
                var properties = type.GetProperties().OrderBy(a => GetOrder(a));

                foreach (var propertyInfo in properties)
                {
                    var attrs = propertyInfo.GetCustomAttributes(typeof(Hide), true);
                    // Skips read-only and write-only properties, properties marked
                    // Browsable(false), and properties carrying Hide.
                    if (!(propertyInfo.CanRead && propertyInfo.CanWrite && GetBrowsable(propertyInfo)) || attrs.Any()) continue;

                    // A concrete enum or array does not match by its own name but does through its
                    // base type. Example: int[] has full name "System.Int32[]", which matches
                    // nothing, so its base System.Array gives vArray.
                    var valueType = GetValueType(propertyInfo);
                    if (valueType == ValueType.vNone) continue;
                    string value;

                    var properyValue = propertyInfo.GetValue(stage, null);
                    switch (valueType)
                    {
                        case ValueType.vEnum:
                            value = Enums.ConvertToString((Enum)properyValue);
                            break;
                        case ValueType.vArray:
                            // An array is printed only if a sibling property named "<Name>Values"
                            // exists among all of the stage's properties, filtered or not. For
                            // example, "Temps" needs "TempsValues". The sibling's value is not
                            // used.
                            var valuesPropName = propertyInfo.Name + "Values";
                            var valuesProperty = properties.FirstOrDefault(a => a.Name == valuesPropName);
                            if (valuesProperty == null) continue;

                            var array = (IList)properyValue;
                            var arrayText = new StringBuilder();
                            foreach (var i in array)
                            {
                                arrayText.Append(i);
                                arrayText.Append(", ");
                            }

                            // The trailing ", " is cut off. For example, [1, 2] builds "1, 2, "
                            // and ends as "1, 2"; an empty list gives an empty string.
                            value = arrayText.Length > 2 ? arrayText.ToString(0, arrayText.Length - 2) : string.Empty;
                            break;
                        default:
                            value = properyValue.ToString();
                            break;
                    }

                    // The caption comes from Enums.ConvertToString applied to the stage type and
                    // property name.
                    text.AppendLine(string.Format("\t{0} : {1}", Enums.ConvertToString(type, propertyInfo.Name), value));
                }
            }
            return text.ToString();
        }

        public static ValueType GetValueType(this PropertyInfo propertyInfo)
        {
            var result = GetValueType(propertyInfo.PropertyType);
            // Falls back only one level, to the direct base type.
            return result != ValueType.vNone ? result : GetValueType(propertyInfo.PropertyType.BaseType);
        }

        private static ValueType GetValueType(Type type)
        {
            // BaseType is null for object and for interfaces, so those classify as vNone.
            if (type == null) return ValueType.vNone;
            var typeName = type.FullName;

            if (IsBool(typeName)) return ValueType.vBool;

            if (IsEnum(typeName)) return ValueType.vEnum;

            if (IsInt(typeName)) return ValueType.vInt;

            if (IsIntArray(typeName)) return ValueType.vArray;

            if (IsDouble(typeName)) return ValueType.vDouble;

            return ValueType.vNone;
        }
        private static bool IsInt(this string fullName)
        {
            return fullName.Equals(IntType);
        }
        private static bool IsIntArray(this string fullName)
        {
            return fullName.Equals(ArrayType);
        }
        private static bool IsDouble(this string fullName)
        {
            return fullName.Equals(DoubleType);
        }
        private static bool IsBool(this string fullName)
        {
            return fullName.Equals(BoolType);
        }
        private static bool IsEnum(this string fullName)
        {
            return fullName.Equals(EnumType);
        }

        public static T GetAttribute<T>(this PropertyInfo propertyInfo)
        {
            // Returns null when the attribute is absent, so callers test for null before use.
            return (T)propertyInfo.GetCustomAttributes(typeof(T), true).FirstOrDefault();
        }
        public static int GetOrder(this PropertyInfo propertyInfo)
        {
            var order = GetAttribute<PropertyOrderAttribute>(propertyInfo);
            return order != null ? order.Order : 0;
        }
        public static bool GetBrowsable(this PropertyInfo propertyInfo)
        {
            var browser = GetAttribute<System.ComponentModel.BrowsableAttribute>(propertyInfo);
            // A property with no Browsable attribute counts as browsable.
            return browser == null || browser.Browsable;
        }
    }
}
