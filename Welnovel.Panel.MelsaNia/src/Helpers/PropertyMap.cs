/*
 * Links a value held by an owner to a value held by a member through getter and setter delegates;
 * ToMember copies owner to member, and ToOwner copies the other way.
 */
using System;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    public interface IPropertyMap
    {
        void ToMember();
        void ToOwner();
    }

    public class PropertyMap<T> : IPropertyMap
    {
        public Action<T> OwnerSetter { get; set; }
        public Func<T> OwnerGetter { get; set; }
        public Action<T> MemberSetter { get; set; }
        public Func<T> MemberGetter { get; set; }

        /// <summary>
        /// The parameters come setter first, then getter, for each side; any null delegate throws
        /// when the copy that uses it runs.
        /// </summary>
        public PropertyMap(Action<T> ownerSetter, Func<T> ownerGetter, Action<T> memberSetter, Func<T> memberGetter)
        {
            OwnerSetter = ownerSetter;
            OwnerGetter = ownerGetter;
            MemberSetter = memberSetter;
            MemberGetter = memberGetter;
        }

        public void ToMember()
        {
            MemberSetter(OwnerGetter());
        }

        public void ToOwner()
        {
            OwnerSetter(MemberGetter());
        }
    }
}
