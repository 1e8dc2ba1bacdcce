/*
 * Chooses a wrapper type for an owner. A property descriptor is sorted by the type of its current
 * value, a model Item becomes a class node, and a string/double key/value pair becomes a sequence
 * item. Anything else yields null. When the static PropertyStorage is set, each leaf wrapper is
 * added to it by full path; that storage is shared by every tree built while it is set.
 */
using Welnovel.Chromatogram.Model;
using System.Collections.Generic;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers
{
    public static class WrapperFactory
    {
        public static PropertyStorage PropertyStorage { get; set; }

        /// <summary>
        /// The three attempts run in order and the first non-null wrapper is returned. A descriptor
        /// is always handled by the first one.
        /// </summary>
        public static WrapperBase CreateWrapper(WrapperBase parent, object owner)
        {
            var wrapper = CreatePropertyWrapper(parent,owner as System.ComponentModel.PropertyDescriptor);
            if (wrapper != null) return wrapper;

            wrapper = CreateItemWrapper(parent, owner);
            if (wrapper != null) return wrapper;

            wrapper = CreateOtherEnumerableItemWrapper<double>(parent, owner);
            if (wrapper != null) return wrapper;

            return null;
            

        }

        private static ClassWrapper CreateItemWrapper(WrapperBase parent, object owner)
        {
            var item = owner as Item;
            if (item == null) return null;
            // The runtime type name becomes Name. ClassWrapper may still replace it with an id in
            // the path and the visual name.
            return new ClassWrapper(parent,owner.GetType().Name, owner) ;
        }

        private static EnumerableItemWrapper<T> CreateOtherEnumerableItemWrapper<T>(WrapperBase parent,object owner)
        {
            if (!(owner is KeyValuePair<string, T>)) return null;
            var kvPair = (KeyValuePair<string, T>) owner;
            var wrapper = new EnumerableItemWrapper<T>(parent, kvPair.Key, kvPair.Value);

            
            // Registration happens after construction, so the key is the finished full path. A
            // path that is already present keeps its earlier wrapper.
            if (PropertyStorage != null)
                PropertyStorage.Add(wrapper.Path, wrapper);
            return wrapper;
        }

        private static WrapperBase CreatePropertyWrapper(WrapperBase parent, System.ComponentModel.PropertyDescriptor property)
        {
            if (property == null) return null;
            // The value is read from the parent's owner, so parent must not be null. The getter
            // may run up to four times while the checks below try each type in turn.
            var items = property.GetValue(parent.Owner) as IEnumerable<Item>;
            // Item sequences are tested before single items, so a value that is both becomes a
            // sequence node.
            if (items != null)
            {
                return new EnumerableWrapper(parent, property.Name,items) ;
            }
            var itemskv = property.GetValue(parent.Owner) as IEnumerable<double>;
            if (itemskv != null)
            {
                return new OtherEnumerableWrapper<double>(parent, property.Name, itemskv);
            }

            var item = property.GetValue(parent.Owner) as Item;
            if (item != null)
            {
                return new ClassWrapper(parent, property.Name, item);
            }
            var extras = property.GetValue(parent.Owner) as IExtras;
            if (extras != null)
            {
                return new ClassWrapper(parent, property.Name, extras);
            }

            // The leaf gets the parent's owner and the property name, and resolves its own
            // descriptor from them in Initialize.
            var propertyWrapper = new PropertyWrapper(parent, property.Name, parent.Owner);

            
            if (PropertyStorage != null)
                PropertyStorage.Add(propertyWrapper.Path, propertyWrapper);
            return propertyWrapper;

        }
    }
}
