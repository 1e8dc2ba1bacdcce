using System;

namespace Welnovel.Chromatogram.SmartReport.Process.Utils
{
    /// <summary>
    /// Marks a method as a report function of the given category.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RegistrableAttribute : Attribute
    {
        public string Category { get; set; }

        /// <summary>
        /// The category becomes both the category name and its display name when the function is
        /// registered.
        /// </summary>
        public RegistrableAttribute(string category)
        {
            Category = category;
        }
    }
}
