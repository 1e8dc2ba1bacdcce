/*
 * Exposes a device's parameters as a flat sequence: PropertyCollector builds a name-keyed
 * dictionary once in the constructor, and enumeration yields its values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Welnovel.Panel.Common;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    public class FlatParams : IEnumerable<ParamPropertyWrapper>
    {
        private readonly Dictionary<string, ParamPropertyWrapper> _properties;

        public FlatParams(INamedDevice source, IInstrument instrument, Predicate<PropertyInfo> propertyFilter = null)
        {
            _properties = PropertyCollector.GetProperties(source, instrument, propertyFilter);
        }

        public IEnumerator<ParamPropertyWrapper> GetEnumerator()
        {
            // The set is fixed at construction, and the order of enumeration follows the
            // dictionary, so it is unspecified.
            return _properties.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
