/*
 * Marks a method to be registered as a FastReport function, listed under the given Category.
 */
using System;

namespace Welnovel.Chromatogram.FReport.Process
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RegistrableAttribute : Attribute
    {
        public string Category
        {
            get;
            set;
        }

        public RegistrableAttribute(string category)
        {
            Category = category;
        }
    }
}
