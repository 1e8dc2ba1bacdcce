using System;

namespace Validation.Annotations
{
    /// <summary>
    /// Razor attribute. Indicates that the marked parameter or method is a Razor section. Use this attribute for custom wrappers similar to <see langword="System.Web.WebPages.WebPageBase.RenderSection(String)"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
    public sealed class RazorSectionAttribute : Attribute { }
}
