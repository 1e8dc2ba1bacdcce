/*
 * Reads public properties by name through reflection, either plain or with index values for
 * indexers, and lists the readable property names. Any failure while reading is rethrown as a
 * PropertyException whose message lists the names that can be read.
 */
namespace Export2Excel {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Carries a message together with the original exception as the inner exception.
    /// </summary>
    internal class PropertyException : ApplicationException {
        public PropertyException(string message, Exception innerException) : base(message, innerException) { }
    }

    internal static class PropertyReflector {
        public static IEnumerable<string> GetPropertyNames(this object obj) {
            // Distinct collapses repeated names, such as overloaded indexers, which all share one
            // name.
            return obj.GetType().GetProperties().Where(a => a.CanRead).Select(a => a.Name).Distinct();
        }

        public static object GetValue(this object obj, string property, params object[] indexes) {
            Type type = obj.GetType();
            try {
                // Without indexes, the property is found by name alone; with indexes, it is
                // matched on the runtime types of the index values. A null index fails inside the
                // try and is reported like any other failure.
                return indexes.Length == 0 ? type.GetProperty(property).GetValue(obj, null) : type.GetProperty(property, indexes.Select(a => a.GetType()).ToArray()).GetValue(obj, indexes);
            } catch (Exception ex) {
                // Data keeps the object, the property name and the indexes, so a handler can
                // inspect them without parsing the message.
                throw new PropertyException(
                    string.Format("Can't read property {0}{1} for type {2}.\n\nPossible variants: {3}",
                                  property,
                                  indexes.Length == 0 ? string.Empty : "[" + string.Join(", ", indexes) + "]",
                                  type,
                                  string.Join(", ", obj.GetPropertyNames())),
                    ex) { Data = { { "Object", obj }, { "Property", property }, { "Indexes", indexes } } };
            }
        }
    }
}
