/*
 * Provides the converter that turns a template identifier into a display name, and the reflection
 * walk that builds editable groups from an object. ParseClass starts RecursiveParse at the root
 * object. Each visited object registers its InfoGroup attributes and change notifications with the
 * ParsedProperties. Each public property marked with InfoProperty then becomes an EditElement
 * added to its group, while unmarked properties are read and followed into their values. The
 * ancestors list holds the objects on the current path so that a cycle ends, and it is popped on
 * return, so an object reached again by another path is parsed again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Controls.Common.UserControls
{
    /// <summary>Конвертор для отображения расчета.</summary>
    class NameConverter : IValueConverter
    {
        /// <summary>
        /// The ConverterParameter carries the calculation id and the bound item carries the
        /// template id. Non-string inputs reach the proxy as null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return PropertyEditorProxy.GetTemplateName(parameter as string, value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Template names are only displayed, so there is no conversion back.
            throw new NotSupportedException();
        }
    }

    public static class AttributesUtils
    {
        /// <summary>Разбирает класс для составления групп метаданных к свойствам.</summary>
        /// <param name="source">Анализируемый объект.</param>
        /// <returns></returns>
        public static ParsedProperties ParseClass(object source)
        {
            var result = new ParsedProperties();
            RecursiveParse(source, source, result);
            return result;
        }

        /// <summary>Рекурсивно разбирает группы атрибутов.</summary>
        /// <param name="rootObject">Корневой объект.</param>
        /// <param name="source">Объект, на основании свойств которого составляются метаданные.</param>
        /// <param name="result">Структура метаданных.</param>
        private static void RecursiveParse(object rootObject, object source, ParsedProperties result)
        {
            RecursiveParse(rootObject, source, result, new List<object>());
        }

        private static void RecursiveParse(object rootObject, object source, ParsedProperties result, List<object> ancestors)
        {
            // Reference identity, not Equals, decides whether the object is already on the current
            // path.
            if (source == null || ancestors.Exists(a => ReferenceEquals(a, source)))
            {
                return;
            }
            ancestors.Add(source);

            // Group attributes and the PropertyChanged subscription are registered before any of
            // this object's properties are added.
            result.ParseInfoGroup(source);

            Type type = source.GetType();
            foreach (var prop in type.GetProperties())
            {
                var propInfo = prop;
                // Resource keys use the declaring type, so an inherited property is looked up
                // under its base class name.
                string nameObject = prop.DeclaringType == null ? type.Name : prop.DeclaringType.Name;
                var attribuites = prop.GetCustomAttributes(typeof(InfoProperty), true);
                if (attribuites.Length == 0)
                {
                    var innerSource = prop.GetValue(source, null);
                    // The getter runs for every unmarked property. Collections, strings among them
                    // since string is IEnumerable, are not walked, and neither is a struct's
                    // property of its own type.
                    if (!(innerSource is System.Collections.IEnumerable) && !(type.IsValueType && prop.PropertyType == type))
                    {
                        // Objects already on the current path are skipped, so a reference cycle among
                        // unmarked properties ends there.
                        RecursiveParse(rootObject, innerSource, result, ancestors);
                    }
                    continue;
                }
                var infoProperty = attribuites[0] as InfoProperty;
                if (infoProperty != null)
                {
                    // Without an explicit Name, the label is looked up as a resource keyed
                    // type_property, for example Settings_Timeout for property Timeout on class
                    // Settings. If that lookup gives nothing, the property name itself is used.
                    string name = string.IsNullOrEmpty(infoProperty.Name) ?
                        infoProperty.GetStringResource(string.Format("{0}_{1}", nameObject, prop.Name)) :
                        infoProperty.Name;

                    if (string.IsNullOrEmpty(name)) name = prop.Name;

                    // The getter and setter capture this source and property, so Value reads and
                    // writes the live object. The constructor throws for types other than string,
                    // bool, int, double and enums. The initializer then overwrites Group with the
                    // attribute's Group text.
                    var element = new EditElement(source, prop.PropertyType, prop.Name, name, infoProperty.Name,
                        () => propInfo.GetValue(source, null),
                        a => propInfo.SetValue(source, a, null))
                        {
                            Group = infoProperty.Group,
                            GroupKey = infoProperty.GroupKey,
                            InGroupNumber = infoProperty.InGroupNumber
                        };


                    // обработка атрибута отчета
                    attribuites = prop.GetCustomAttributes(typeof(ReportTemplate), true);
                    if (attribuites.Length != 0)
                    {
                        var templateAttr = attribuites[0] as ReportTemplate;
                        if (templateAttr != null)
                        {
                            // Parent reads the id from the root object passed to ParseClass, and
                            // Child reads it from the object that declares this property. The id
                            // becomes the CalculationId only when it is a non-empty string.
                            object dataSource = templateAttr.Source == SourceType.Parent ? rootObject : source;

                            var templateProp = dataSource.GetType().GetProperty(templateAttr.Path);
                            if (templateProp != null)
                            {
                                var idReport = templateProp.GetValue(dataSource, null);
                                var calculationId = idReport as string;
                                if (!string.IsNullOrEmpty(calculationId))
                                {
                                    element.SetReportType(calculationId);
                                }
                            }
                        }
                    }
                    result.Add(element);
                }
            }
            // Pops this object from the path, so siblings reached through other properties are not
            // treated as cycles.
            ancestors.RemoveAt(ancestors.Count - 1);
        }
    }
}
