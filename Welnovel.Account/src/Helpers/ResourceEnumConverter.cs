/*
 * Turns enum values into display text by looking up a resource string named after the enum type
 * and value, and falls back to the standard enum conversion when no such text exists.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Welnovel.Account.Helpers
{
    /// <summary>
    ///	 Resource enum converter
    /// </summary>
    class ResourceEnumConverter : EnumConverter
    {
        #region Public

        /// <summary>
        ///	 The Convert TO operation      
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string s = string.Empty;
            System.Resources.ResourceManager resourceManager = Properties.Resources.ResourceManager;

            // Only enum-to-string conversions use resources; Permissions.Audit gives the key
            // "Permissions_Audit", while a combined flags value puts its comma-separated names
            // into the key.
            if ( value is Enum && destinationType == typeof(string) )
                s = resourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
                
            // A missing or empty resource leaves s empty, so the base converter then returns the
            // plain enum name.
            if ( !string.IsNullOrEmpty(s) )
                return s;

            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion
        #region CTORS

        /// <summary>
        ///	 Enum constructor
        /// </summary>
        public ResourceEnumConverter(Type type) : base(type)
        {
        }
        
        #endregion
    }
}
