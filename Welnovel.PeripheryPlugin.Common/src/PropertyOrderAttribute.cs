using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Аттрибут, задающий порядок для свойств.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    sealed public class PropertyOrderAttribute : Attribute
    {
        /// <summary>
        /// Порядок.
        /// </summary>
        public int Order { get; private set; }

        /// <summary>
        /// Задать порядок.
        /// </summary>
        public PropertyOrderAttribute(int order)
        {
            // The order only ranks properties; nothing in this attribute enforces uniqueness or a
            // range, so ties are left to whatever reads it.
            Order = order;
        }
    }
}
