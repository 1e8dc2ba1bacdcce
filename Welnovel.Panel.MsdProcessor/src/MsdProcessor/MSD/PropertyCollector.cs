/*
 * Walks an object's public readable properties by reflection and registers each leaf value as an
 * instrument parameter. Each parameter's accessors read and write that property on the live
 * object. Non-leaf properties are recursed into with their dotted path as the new prefix, so
 * nested objects flatten into one dictionary. The binding name decides which getter/setter pair of
 * the parameter is wired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welnovel.Panel.Common;
using Welnovel.Panel.CommonPM3.Helpers;


namespace Welnovel.Panel.MsdProcessor.MSD
{
    public static class PropertyCollector
    {
        /// <summary>
        /// Allocates the dictionary that the private recursive overload fills in place; a null
        /// source yields an empty dictionary.
        /// </summary>
        public static Dictionary<string, ParamPropertyWrapper> GetProperties<T>(this T source, IInstrument instrument, string deviceName, int deviceNumber, string propertyPrefix, string paramPropToBind, Predicate<PropertyInfo> propertyFilter = null)
        {
            var result = new Dictionary<string, ParamPropertyWrapper>();
            GetProperties(source, instrument, result, deviceName, deviceNumber, propertyPrefix, paramPropToBind, propertyFilter);
            return result;
        }

        private static void GetProperties(object source, IInstrument instrument, IDictionary<string, ParamPropertyWrapper> dictionary, string deviceName, int deviceNumber, string propertyPrefix, string paramPropToBind, Predicate<PropertyInfo> propertyFilter)
        {
            if(source == null)
            {
                return;
            }

            if(source.GetType().IsPrimitive)
            {
                return;
            }

            foreach(var propInfo in source.GetType().GetProperties().Where(p => p.CanRead && (propertyFilter == null || propertyFilter(p))))
            {
                // Indexers show up as a property named Item and need arguments, so reading them
                // with null arguments would fail.
                if(propInfo.Name == "Item")
                {
                    continue;
                }

                var value = propInfo.GetValue(source, null);
                // For example, prefix Source and property Temp give Source.Temp; this raw path is
                // the dictionary key, while the corrected form names the parameter.
                var combined = string.IsNullOrEmpty(propertyPrefix) ? propInfo.Name : propertyPrefix + "." + propInfo.Name;

                // A property is a leaf if it is a primitive, string, enum, TimeSpan or DateTime,
                // an array of primitives, or a generic whose first type argument is primitive,
                // such as int? or List<int>.
                if (propInfo.PropertyType.IsPrimitive ||
                    propInfo.PropertyType == typeof (string) ||
                    propInfo.PropertyType.IsEnum ||
                    (propInfo.PropertyType.HasElementType && propInfo.PropertyType.GetElementType().IsPrimitive) ||
                    (propInfo.PropertyType.IsGenericType && propInfo.PropertyType.GetGenericArguments()[0].IsPrimitive) ||
                    propInfo.PropertyType == typeof(TimeSpan) ||
                    propInfo.PropertyType == typeof(DateTime)
                    )
                {
                    var getter = propInfo.GetValueGetter<object>();
                    var setter = propInfo.GetValueSetter<object>();

                    var param = instrument.AddParam<ParamPropertyWrapper>(deviceName, deviceNumber, ParamNameCorrector.CorrectName(combined),
                            (devId, num, parId, info) => new ParamPropertyWrapper(devId, num, parId, info, instrument));                       

                    // The accessors close over source, so they act on the live object. An
                    // unrecognised binding name still adds the parameter, but with no accessors.
                    switch (paramPropToBind)
                    {
                        case "Measured":
                            param.MeasuredGetter = () => getter(source);
                            param.MeasuredSetter = o => setter(source, o);                            
                            break;

                        case "Controlled":
                            param.ControlledGetter = () => getter(source);
                            param.ControlledSetter = o => setter(source, o);
                            break;

                        case "Assigned":
                            param.AssignedGetter = () => getter(source);
                            param.AssignedSetter = o => setter(source, o);
                            break;

                        case "Wrong":
                            // The getter unboxes to bool, so binding Wrong to a non-bool property
                            // throws when read.
                            param.WrongGetter = () => (bool)getter(source);
                            param.WrongSetter = o => setter(source, o);
                            break;
                    }
                    // Indexing, unlike Add, lets a repeated path overwrite the earlier entry
                    // instead of throwing.
                    dictionary[combined] = param;
                }
                else
                {
                    // A null value ends this branch at the null check on entry.
                    GetProperties(value, instrument, dictionary, deviceName, deviceNumber, combined, paramPropToBind, propertyFilter);
                }                
            }
        }
    }
}
