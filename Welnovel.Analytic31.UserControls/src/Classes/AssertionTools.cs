using System;

namespace Welnovel.Analytic31.UserControls.Classes
{
    /// <summary>
    /// Argument checks of the tree nodes (TreeNodeAssertions).
    /// </summary>
    public static class AssertionTools
    {
        public static void AssertString(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ExceptionNotSupported("Идентификатор не может быть пустым.");
        }
    }

    /// <summary>
    /// A value the tree does not support (an empty or too long id).
    /// </summary>
    public class ExceptionNotSupported : NotSupportedException
    {
        public ExceptionNotSupported(string message) : base(message)
        {
        }
    }
}
