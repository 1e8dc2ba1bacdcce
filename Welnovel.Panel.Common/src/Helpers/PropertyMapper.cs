/*
 * Links pairs of values through getter and setter delegates so they can be copied either way:
 * ToMember copies owner to member, and ToOwner copies member to owner. ObjectMap groups links and
 * applies them in insertion order, and PropertyMapper keeps one ObjectMap per key object.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Panel.Common.Helpers
{
    public class PropertyMap<T> : IPropertyMap
    {
        public PropertyMap(Action<T> ownerSetter, Func<T> ownerGetter, Action<T> memberSetter, Func<T> memberGetter)
        {
            OwnerSetter = ownerSetter;
            OwnerGetter = ownerGetter;
            MemberSetter = memberSetter;
            MemberGetter = memberGetter;
        }

        public Action<T> OwnerSetter { get; set; }

        public Func<T> OwnerGetter { get; set; }

        public Action<T> MemberSetter { get; set; }

        public Func<T> MemberGetter { get; set; }

        public void ToMember()
        {
            MemberSetter(OwnerGetter());
        }

        public void ToOwner()
        {
            OwnerSetter(MemberGetter());
        }
    }

    public class ObjectMap : IPropertyMap
    {
        readonly List<IPropertyMap> _maps = new List<IPropertyMap>();

        public ObjectMap AddMap<T>(Action<T> ownerSetter, Func<T> ownerGetter, Action<T> memberSetter, Func<T> memberGetter)
        {
            var map = new PropertyMap<T>(ownerSetter, ownerGetter, memberSetter, memberGetter);
            _maps.Add(map);
            // A new link copies at once from member to owner, so the owner starts with the member
            // value.
            map.ToOwner();
            return this;
        }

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
        readonly Dictionary<object, ObjectMap> _maps = new Dictionary<object, ObjectMap>();  

        public ObjectMap this[object key]
        {
            get
            {
                ObjectMap map;
                // Reading an unknown key creates and stores an empty map. Keys compare by their
                // Equals, and a null key throws ArgumentNullException.
                return _maps.TryGetValue(key, out map) ? map : _maps[key] = new ObjectMap();
            }
            // Replaces any map already stored for the key.
            set { _maps[key] = value; }
        }
    }
}
