using System;

namespace Welnovel.Chromatogram.Report2.Annotations
{
    /// <summary>
    /// Marks a method that raises PropertyChanged for the property named by its argument (the
    /// code-analysis annotation the settings classes use).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
