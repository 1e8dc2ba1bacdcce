/*
 * Class-level attribute that holds a display alias for a device type.
 */
using System;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    /// <summary>
    /// Device 设备或者设备属性的命名
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DeviceAliasAttribute : Attribute
    {
        public string Alias { get; set; }
    }
}
