using System;

namespace Validation.Annotations
{
    /// <summary>
    /// Indicates that marked method builds string by the format pattern and (optional) arguments.
    /// Parameter, which contains format string, should be given in constructor. The format string
    /// should be in <see langword="­string.Format(IFormattable)"/> - like form
    /// </summary>
    /// <example><code>
    /// [StringFormatMethod("message")]
    /// public void ShowError(string message, params object[] args) { /* do something */ }
    ///
    /// [StringFormatMethod("baseMessage")]
    /// public void ShowError(Exception exception, string baseMessage, params object[] args) {
    ///  /* do something */
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <param name="formatParameterName">specifies which parameter of an annotated method should be treated as format-string</param>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            // The name should match a parameter of the annotated method. It is stored as given and
            // not checked here.
            FormatParameterName = formatParameterName;
        }

        /// <summary>
        /// Marked as used implicitly so that analysis does not report this property, which has a
        /// private setter, as unused.
        /// </summary>
        [UsedImplicitly]
        public string FormatParameterName { get; private set; }
    }
}
