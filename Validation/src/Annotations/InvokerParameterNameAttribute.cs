using System;

namespace Validation.Annotations
{
    /// <summary>
    /// Indicates that marked parameter should be a method name
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public sealed class InvokerParameterNameAttribute : Attribute { }
}
