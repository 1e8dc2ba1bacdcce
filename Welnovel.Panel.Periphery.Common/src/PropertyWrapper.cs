/*
 * Binds a reflected property to the object that owns it, so Value reads and writes that property
 * on PropertyOwner. PropertyInfo and PropertyOwner must be set before Value is used, while Path
 * and RootObject are only carried along.
 */
using System.Reflection;

namespace Welnovel.Panel.Periphery.Common
{
    public class PropertyWrapper
    {
        public PropertyInfo PropertyInfo { get; set; }
        public string Path { get; set; }
        public object PropertyOwner { get; set; }
        public object RootObject { get; set; }

        public object Value
        {
            get
            {
                return PropertyInfo.GetValue(PropertyOwner, null);
            }
            set
            {
                PropertyInfo.SetValue(PropertyOwner, value, null);
            }
        }
    }
}
