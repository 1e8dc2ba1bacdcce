using System;

namespace Validation.Annotations
{
    /// <summary>
    /// Indicates that the marked element is part of the public API and is used implicitly.
    /// </summary>
    [MeansImplicitUse]
    public sealed class PublicAPIAttribute : Attribute
    {
        public PublicAPIAttribute() { }

        /// <summary>
        /// The comment text is accepted but not stored.
        /// </summary>
        public PublicAPIAttribute(string comment) { }
    }
}
