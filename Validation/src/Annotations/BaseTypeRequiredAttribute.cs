using System;

namespace Validation.Annotations
{
    /// <summary>
    /// Indicates that types marked with the attribute this is applied to must derive from the given base types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    [BaseTypeRequired(typeof(Attribute))]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        public BaseTypeRequiredAttribute(Type baseType)
        {
            // Each instance holds exactly one base type. AllowMultiple lets a class carry several.
            BaseTypes = new[] { baseType };
        }

        public Type[] BaseTypes { get; private set; }
    }
}
