/*
 * Turns an object's readable property tree into instrument parameters when constructed, keyed by
 * dotted property path. Callers can then enumerate those parameters or push one change
 * notification to all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.MsdProcessor.MSD
{
    internal class FlatParams : IEnumerable<ParamPropertyWrapper>
    {
        private readonly Dictionary<string, ParamPropertyWrapper> _properties;

        public FlatParams(object source, IInstrument instrument, string deviceName, int deviceNumber, string propertyPrefix, string paramPropertyToBind, Predicate<PropertyInfo> propertyFilter = null)
        {
            _properties = source.GetProperties(instrument, deviceName, deviceNumber, propertyPrefix, paramPropertyToBind, propertyFilter);
        }

        /// <summary>
        /// Passes the same name to each collected wrapper without matching it against the wrapper's
        /// key, so one call reaches every parameter.
        /// </summary>
        public void Update(string propertyName)
        {
            foreach(var pair in _properties)
            {
                pair.Value.NotifyParamPropertyChanged(propertyName);
            }
        }

        public IEnumerator<ParamPropertyWrapper> GetEnumerator()
        {
            return _properties.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
