using System;

#pragma warning disable 1591

namespace Welnovel.Chromatogram.Energy.Process.Annotations
{
    /// <summary>
    ///     ASP.NET MVC attribute that allows to replace prepared string with URL in MVC action parameters.
    ///     Format of replacement string is "{controller}/{action}?{anonymous properties}" or "{relative or absolute url}",
    ///     where anonymous properties have form of "name1=value1&amp;name2=value2".
    ///     Anonymous properties are optional and apply for action only. Their values are inserted
    ///     as is, therefore take care of them manually. Each parameter can have only one such annotation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class AspMvcControllerAttribute : Attribute
    {
        /// <summary>
        /// Read by the IDE's code analysis through the attribute rather than by this program's own
        /// code.
        /// </summary>
        [UsedImplicitly]
        public string AnonymousProperty { get; private set; }

        public AspMvcControllerAttribute()
        {
        }

        /// <summary>
        /// The value is stored unchanged and not validated; the parameterless constructor leaves
        /// the property null.
        /// </summary>
        public AspMvcControllerAttribute(string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }
    }

    /// <summary>
    ///     ASP.NET MVC attribute that allows to pass Razor layout names directly to Master property of
    ///     response view result, then to the view pages. Master property is passed by properties
    ///     chain, listed in the Base Members section.
    ///     String parameter allows to specify property name in the chain as well.
    ///     Each parameter can have only one such annotation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcMasterAttribute : Attribute
    {
    }

    /// <summary>
    ///     ASP.NET MVC attribute that allows to get model type of <see cref="AspMvcPartialViewAttribute">partial views</see>
    ///     results in order to resolve partial view names in such results.
    ///     Each parameter can have only one such annotation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcModelTypeAttribute : Attribute
    {
    }

    /// <summary>
    ///     ASP.NET MVC attribute that allows to replace prepared string with partial view path in MVC action parameters.
    ///     Each parameter can have only one such annotation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute
    {
    }

    /// <summary>
    ///     ASP.NET MVC attribute that allows to suppress unresolved view names issue for target paremeter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class AspMvcSupressViewErrorAttribute : Attribute
    {
    }

    /// <summary>
    ///     ASP.NET MVC attribute that allows to get model type of <see cref="AspMvcDisplayTemplateAttribute">
    ///     display template results</see> in order to resolve template names in such results.
    ///     Each parameter can have only one such annotation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcDisplayTemplateAttribute : Attribute
    {
    }

    /// <summary>
    ///     ASP.NET MVC attribute that allows to get model type of <see cref="AspMvcEditorTemplateAttribute">
    ///     editor template results</see> in order to resolve template names in such results.
    ///     Each parameter can have only one such annotation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute
    {
    }

    /// <summary>
    ///     ASP.NET MVC attribute that allows to replace prepared string with View path in MVC action parameters.
    ///     String parameter allows to transfer special intructions.
    ///     Each parameter can have only one such annotation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcViewAttribute : PathReferenceAttribute
    {
    }

    /// <summary>
    ///     ASP.NET MVC attribute that allows to get Action method selector name.
    ///     Each parameter can have only one such annotation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class AspMvcActionSelectorAttribute : Attribute
    {
    }

    /// <summary>
    ///     ASP.NET MVC attribute that allows to determine which methods considered as build-in Razor composition methods.
    ///     Default methods are "section" and "RenderSection" in the System.Web.WebPages.WebPageBase class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
    public sealed class RazorSectionAttribute : Attribute
    {
    }
}
#pragma warning restore 1591
