using System;

namespace Welnovel.Analytic31.SequenceReview.UI.Annotations
{
    /// <summary>
    /// Marks the method that raises PropertyChanged (code-analysis annotation).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
