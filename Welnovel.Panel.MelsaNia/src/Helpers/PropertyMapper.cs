// Welnovel.Panel.Common.Helpers has a PropertyMapper too (its AddMap takes the setter first); the models call this one.
global using PropertyMapper = Welnovel.Panel.MelsaNia.Helpers.PropertyMapper;
using System;
using System.Collections.Generic;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    public class ObjectMap: IPropertyMap
    {
        private readonly List<IPropertyMap> _maps = new List<IPropertyMap>();

        /// <summary>
        /// The new map runs ToOwner at once, so the member must be readable when it is added.
        /// </summary>
        public void AddMap<T>(Func<T> ownerGetter, Action<T> ownerSetter, Func<T> memberGetter, Action<T> memberSetter)
        {
            var map = new PropertyMap<T>(ownerSetter, ownerGetter, memberSetter, memberGetter);
            _maps.Add(map);
            map.ToOwner();
        }

        /// <summary>
        /// Maps run in the order they were added.
        /// </summary>
        public void ToMember()
        {
            foreach (var map in _maps)
            {
                map.ToMember();
            }
        }

        public void ToOwner()
        {
            foreach (var map in _maps)
            {
                map.ToOwner();
            }
        }
    }

    public class PropertyMapper
    {
        private readonly Dictionary<object, ObjectMap> _maps = new Dictionary<object, ObjectMap>();

        /// <summary>
        /// Reading an unknown key adds an empty map, so lookups grow the dictionary; keys compare
        /// by the object's own equality.
        /// </summary>
        public ObjectMap this[object key]
        {
            get
            {
                ObjectMap objectMap;
                if (!_maps.TryGetValue(key, out objectMap))
                {
                    return _maps[key] = new ObjectMap();
                }
                return objectMap;
            }
            set { _maps[key] = value; }
        }
    }
}
