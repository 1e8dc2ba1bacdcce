using System;

namespace Welnovel.Chromatogram.Energy.Process.Annotations
{
    /// <summary>
    /// The part of the code annotations that Annotations.cs and Annotations.AspMvc.cs use and do not hold:
    /// marks a symbol as used implicitly (by reflection, by a framework).
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }

    /// <summary>Marks an attribute whose targets count as used implicitly.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class MeansImplicitUseAttribute : Attribute
    {
    }

    /// <summary>Marks a parameter or member that holds a path to a file or folder.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method)]
    public class PathReferenceAttribute : Attribute
    {
    }
}
