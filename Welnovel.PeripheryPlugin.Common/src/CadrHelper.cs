/*
 * Reflects over an object's public properties and turns each readable, writable property that
 * carries a CadrIDAttribute into a PropertyWrapper, so a Cadr can copy values into and out of
 * ordinary objects by id. Properties of types not listed in Utils.AllowedTypes are searched
 * recursively, so nested objects add their own parameters. ToByteArray gives the fixed-length
 * ASCII form of a string.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Вспомогательный класс для работы с параметрами кадра.
    /// </summary>
    public static class CadrHelper
    {
        /// <summary>
        /// Создать список IParameter из аттрибутов текущего класса.
        /// </summary>
        public static IEnumerable<IParameter> CreateParameters(IEnumerable<Stage> stages)
        {
            var list = new List<IParameter>();
            foreach (var item in stages)
            {
                list.AddRange(CreateParameters(item));
            }
            return list;
        }
        /// <summary>
        /// Создать список IParameter из аттрибутов текущего класса.
        /// </summary>
        public static IEnumerable<IParameter> CreateParameters(object value)
        {
            var paramList = new List<IParameter>();

            // Any IEnumerable, including a string reached through recursion, gives an empty list.
            // A null value is not IEnumerable, so it reaches the next check.
            if (value is System.Collections.IEnumerable)
                // коллекции не поддерживаются
                return paramList;

            if (value == null)
                return paramList;

            var info = value.GetType().GetProperties();
            foreach (var p in info)
            {
                var currProp = p;

                var ar = currProp.GetCustomAttributes(typeof(System.ComponentModel.BrowsableAttribute), true);
                if (ar.Any() && ((System.ComponentModel.BrowsableAttribute)ar.First()).Browsable == false)
                    // пропускаем НЕ browsable property
                    continue;

                // The property is searched recursively only when neither its type's full name nor
                // its base type's full name is in Utils.AllowedTypes. A type with no base type
                // skips recursion and goes to the attribute check. A null property value comes
                // back as an empty list.
                if (!Utils.AllowedTypes.Contains(currProp.PropertyType.FullName) && currProp.PropertyType.BaseType != null && !Utils.AllowedTypes.Contains(currProp.PropertyType.BaseType.FullName))
                {
                    // рекурсивный вызов для сложных типов
                    paramList.AddRange(CreateParameters(currProp.GetValue(value, null)));
                    continue;
                }

                ar = currProp.GetCustomAttributes(typeof(CadrIDAttribute), true);
                var id = ar.FirstOrDefault() as CadrIDAttribute;
                // Both a getter and a setter are required because the wrapper reads and writes the
                // property.
                if (id != null && currProp.CanRead && currProp.CanWrite && currProp.DeclaringType != null)
                {
                    // The wrapper is bound to the object that owns the property, which may be a
                    // nested object rather than the top-level one.
                    paramList.Add(new PropertyWrapper(id.Id, currProp, value));
                }
            }
            return paramList;
        }
        /// <summary>
        /// Преобразовать к массиву ANSI строку фиксированной длины.
        /// </summary>
        public static byte[] ToByteArray(string value, int length)
        {
            // Output longer than length is cut short, and shorter output is padded with zeros. For
            // example, "AB" with length 4 gives 41 42 00 00.
            var ar = System.Text.Encoding.ASCII.GetBytes(value);
            var index = ar.Length;
            if (index != length)
            {
                Array.Resize(ref ar, length);
                while (index < length)
                {
                    ar[index] = 0;
                    index++;
                }
            }
            return ar;
        }
    }
    /// <summary>
    /// Обертка для свойства, поддерживающее интерфейс IParameter.
    /// </summary>
    public class PropertyWrapper : IParameter
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public PropertyWrapper(int id, PropertyInfo info, object source)
        {
            Id = id;
            _info = info;
            _source = source;
        }
        /// <summary>
        /// Идентификатор.
        /// </summary>
        public int Id { get; private set; }
        private PropertyInfo _info;
        private object _source;

        /// <summary>
        /// Получить или установить значение.
        /// </summary>
        public object ObjectValue
        {
            get
            {
                // The value is read from the source object on every access and is never cached.
                return _info.GetValue(_source, null);
            }
            set
            {
                // The value is assigned without conversion, unlike CadrParameter.ObjectValue, so
                // it must already match the property's type.
                _info.SetValue(_source, value, null);
            }
        }
    }
}
