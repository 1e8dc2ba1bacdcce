/*
 * Exposes the parameter properties of a change-notifying object as a flat set of wrappers, and
 * forwards the object's change events to them. The constructor builds a dictionary keyed by
 * property name with PropertyCollector and subscribes to source.PropertyChanged. Each later event
 * looks up the wrapper by name and tells it that its wrapped property changed. Enumeration yields
 * the wrappers themselves, in the dictionary's order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Welnovel.Panel.Common.ParamsModelPresenter
{
    public class FlatParams<TIdType> : IEnumerable<ParamPropertyWrapper<TIdType>> 
    {
        public FlatParams(INotifyPropertyChanged source, IInstrument instrument, Predicate<PropertyInfo> propertyFilter = null)
        {
            _properties = PropertyCollector.GetProperties<INotifyPropertyChanged, TIdType>(source, instrument, propertyFilter);
            source.PropertyChanged += SourcePropertyChanged;
        }

        private readonly Dictionary<string, ParamPropertyWrapper<TIdType>> _properties;

        private void SourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ParamPropertyWrapper<TIdType> wrapperProperty;
            // A null or empty name means any property may have changed, so each wrapper is
            // notified under its own key.
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                foreach (var pair in _properties)
                    pair.Value.NotifyWrappedPropertyChanged(pair.Key);
                return;
            }
            if (!_properties.TryGetValue(e.PropertyName, out wrapperProperty))
                return;
            wrapperProperty.NotifyWrappedPropertyChanged(e.PropertyName);
        }

        public IEnumerator<ParamPropertyWrapper<TIdType>> GetEnumerator()
        {
            return _properties.Values.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
