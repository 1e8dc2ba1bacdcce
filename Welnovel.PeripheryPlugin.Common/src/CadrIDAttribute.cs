using Welnovel.Analytic31.CommonClasses;
using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Аттрибут, указывающий идентификатор кадра.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    sealed public class CadrIDAttribute : Attribute
    {
        /// <summary>
        /// Идентификатор.
        /// </summary>
        public int Id { get; private set; }
        /// <summary>
        /// Создать аттрибут и задать ему идентификатор.
        /// </summary>
        public CadrIDAttribute(int id)
        {
            // The id is matched by Cadr.Find, which ignores id 0, so a property tagged with 0 is
            // never mapped to a frame parameter.
            Id = id;
        }
    }
}
