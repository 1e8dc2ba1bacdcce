/*
 * The public GetProperties starts a recursive walk at the device. The private overload descends
 * into collection elements and non-simple properties, building a dotted and bracketed title at
 * each level. For each qualifying property it asks the instrument for a wrapper and binds one role
 * per role attribute to the property through PropertyInfoExtensions getters and setters. Each
 * visited object that raises PropertyChanged gets a handler forwarding its changes to the wrappers
 * made for it. Cast reshapes collection values written through the Assigned and AllowableValue
 * roles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Welnovel.Panel.Common;
using System.Collections;
using Welnovel.Panel.MelsaNia.Model;


namespace Welnovel.Panel.MelsaNia.Helpers
{
    /// <summary>
    /// Walks a device object graph by reflection and turns every simple property marked with
    /// ParameterAttribute, but not IgnoreParameterAttribute, into a ParamPropertyWrapper registered
    /// on the instrument.
    /// </summary>
    internal static class PropertyCollector
    {
        /// <summary>
        /// The result is keyed by bare property name; a name already taken is keyed by the
        /// parameter's title instead, so properties with the same name in nested objects are kept.
        /// </summary>
        public static Dictionary<string, ParamPropertyWrapper> GetProperties(this INamedDevice source, IInstrument instrument, Predicate<PropertyInfo> propertyFilter = null)
        {
            var result = new Dictionary<string, ParamPropertyWrapper>();
            GetProperties(source, source, instrument, result, null, propertyFilter);
            return result;
        }
        /// <summary>
        /// source is the object being walked and device is the top-level device that labels every
        /// parameter. namePrefix is the title built so far and is null at the top.
        /// </summary>
        private static void GetProperties(object source, INamedDevice device, IInstrument instrument, IDictionary<string, ParamPropertyWrapper> dictionary, string namePrefix, Predicate<PropertyInfo> propertyFilter)
        {
            if (source == null || source.GetType().IsPrimitive)
                return;
            var enumerable = source as IEnumerable;
            if (enumerable != null)
            {
                // Elements get letter suffixes: under prefix "Pumps" the first two walked elements
                // become "Pumps[A]" and "Pumps[B]". index advances only inside the call, so
                // skipped null and IDevicePart elements take no letter.
                var index = 0;
                foreach (object el in enumerable)
                {
                    if (el == null || el is IDevicePart)
                        continue;
                    GetProperties(el, device, instrument, dictionary, string.Format("{0}[{1}]", namePrefix, (char)('A' + index++)), propertyFilter);
                }
            }

            // A collection that does not raise PropertyChanged stops after its elements. One that
            // does is also walked for its own properties.
            if (!(source is INotifyPropertyChanged))
                return;
            var alias = source.GetType().GetCustomAttributes(true).OfType<DeviceAliasAttribute>().FirstOrDefault();

            var dev = device;
            // With a device given, parameters take its Id and Number. Otherwise they take the
            // type's DeviceAliasAttribute alias, or else the type name, with number 1.
            var id = dev != null ? dev.Id : (alias != null && !string.IsNullOrEmpty(alias.Alias) ? alias.Alias : source.GetType().Name);
            var number = dev != null ? dev.Number : 1;

            var properties = from p in source.GetType().GetProperties()
                             where p.CanRead && (propertyFilter == null || propertyFilter(p))
                             select p;

            var prop = source as INotifyPropertyChanged;
            var ownParams = new Dictionary<string, ParamPropertyWrapper>();
            // A handler is attached on every walk and never detached, so walking the same source
            // twice delivers each change twice. The handler looks up only the wrappers created for
            // this source object.
            if (prop != null) prop.PropertyChanged += (sender, e) =>
            {
                ParamPropertyWrapper wrapper;
                if (string.IsNullOrEmpty(e.PropertyName))
                {
                    foreach (var pair in ownParams)
                        pair.Value.NotifyWrappedPropertyChanged(pair.Key);
                    return;
                }
                if (!ownParams.TryGetValue(e.PropertyName, out wrapper))
                    return;
                wrapper.NotifyWrappedPropertyChanged(e.PropertyName);
            };

            foreach (PropertyInfo property in properties)
            {
                // Item is the default name of an indexer, which GetValue without index arguments
                // cannot read.
                if (property.Name == "Item")
                    continue;
                var value = property.GetValue(source, null);
                var title = string.IsNullOrEmpty(namePrefix) ? property.Name : namePrefix + "." + property.Name;
                // Simple types are primitives, string, enums, arrays of primitives, and generic
                // types whose first type argument is primitive, such as List<int> or int?.
                // Anything else is walked recursively with title as its prefix.
                if (property.PropertyType.IsPrimitive || property.PropertyType == typeof(string) || property.PropertyType.IsEnum ||
                    (property.PropertyType.HasElementType && property.PropertyType.GetElementType().IsPrimitive) ||
                    (property.PropertyType.IsGenericType && property.PropertyType.GetGenericArguments()[0].IsPrimitive))
                {
                    var attributes = property.GetCustomAttributes(true);
                    // IsInstanceOfType also accepts attributes derived from ParameterAttribute.
                    // IgnoreParameterAttribute excludes the property anyway.
                    if (attributes.Any(typeof(ParameterAttribute).IsInstanceOfType) && !attributes.OfType<IgnoreParameterAttribute>().Any())
                    {
                        var getter = PropertyInfoExtensions.GetValueGetter<object>(property);
                        var setter = PropertyInfoExtensions.GetValueSetter<object>(property);
                        var propertyAttribute = attributes.OfType<ParameterAttribute>().FirstOrDefault();
                        if (propertyAttribute != null)
                            title = propertyAttribute.Alias ?? title;
                        // The owner device is source when source is an IDevice, and null
                        // otherwise.
                        var param = instrument.AddParam(id, number, title, (devId, n, parId, i) => new ParamPropertyWrapper(devId, n, parId, i, instrument, source as IDevice));
                        // A property with several role attributes binds several roles to the same
                        // getter and setter. All SetPropertyMap calls use the key property.Name,
                        // so only the last role applied (in the order Measured, Controlled,
                        // Assigned, Wrong, AllowableValue) receives forwarded notifications.
                        if (attributes.OfType<MeasuredParameterAttribute>().FirstOrDefault() != null)
                        {
                            param.MeasuredGetter = () => getter(source);
                            param.MeasuredSetter = (o => setter(source, o));
                            param.SetPropertyMap(property.Name, "Measured");
                        }
                        if (attributes.OfType<ControlledParameterAttribute>().FirstOrDefault() != null)
                        {
                            param.ControlledGetter = () => getter(source);
                            param.ControlledSetter = (o => setter(source, o));
                            param.SetPropertyMap(property.Name, "Controlled");
                        }
                        if (attributes.OfType<AssignedParameterAttribute>().FirstOrDefault() != null)
                        {
                            param.AssignedGetter = () => getter(source);
                            // Writes go through Cast so that a collection arriving with other
                            // element types is rebuilt to the property's element type.
                            param.AssignedSetter = (o => setter(source, Cast(o, property.PropertyType)));
                            param.SetPropertyMap(property.Name, "Assigned");
                        }
                        if (attributes.OfType<WarningParameterAttribute>().FirstOrDefault() != null)
                        {
                            param.WrongGetter = () => (bool)getter(source);
                            param.WrongSetter = (b => setter(source, b));
                            param.SetPropertyMap(property.Name, "Wrong");
                        }
                        if (attributes.OfType<AllowableParameterAttribute>().FirstOrDefault() != null)
                        {
                            param.AllowableGetter = () => getter(source);
                            param.AllowableSetter = (o => setter(source, Cast(o, property.PropertyType)));
                            param.SetPropertyMap(property.Name, "AllowableValue");
                        }
                        // A name already present is stored under title instead. If title is also
                        // present, the earlier entry is overwritten.
                        dictionary[dictionary.ContainsKey(property.Name) ? title : property.Name] = param;
                        ownParams[property.Name] = param;
                    }
                }
                else
                    GetProperties(value, device, instrument, dictionary, title, propertyFilter);
            }
        }

        /// <summary>
        /// Example: for a List&lt;int&gt; property, an object[] holding 1.0 and 2.0 becomes a
        /// List&lt;int&gt; of 1 and 2 through Convert.ChangeType. Non-generic types, non-primitive
        /// type arguments and non-enumerable values, such as an int for an int? property, pass
        /// through unchanged.
        /// </summary>
        private static object Cast(object source, Type propertyType)
        {
            if (!propertyType.IsGenericType)
                return source;
            var genericArguments = propertyType.GetGenericArguments()[0];
            if (!genericArguments.IsPrimitive)
                return source;
            var sourceCollection = source as IEnumerable;
            if (sourceCollection == null)
                return source;
            var result = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(genericArguments));
            foreach (var val in sourceCollection)
                result.Add(Convert.ChangeType(val, genericArguments));
            return result;
        }
    }
}
