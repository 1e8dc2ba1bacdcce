using System;

namespace Welnovel.Wcf.Annotations
{
    /// <summary>
    /// Marks a value that is never null (a code-analysis hint, as in JetBrains annotations).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
