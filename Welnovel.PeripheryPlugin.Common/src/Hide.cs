using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Аттрибут, указывающий на скрытое свойство.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class Hide : Attribute
    {
    }
}
