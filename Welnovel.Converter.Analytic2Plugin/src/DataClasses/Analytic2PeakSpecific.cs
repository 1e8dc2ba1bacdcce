/*
 * Holds the Analytic 2.x peak quantities as nullable doubles, each tagged with a Writable column
 * name and type tag. GetId reports the format identifier, and both native conversions return null
 * without reading or setting any property.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin.DataClasses
{
    class Analytic2PeakSpecific : SpecificBase
    {
        protected override string GetId()
        {
            return "Analytic 2.x";
        }

        /// <summary>
        /// A null value marks the quantity as absent for this peak, which is distinct from a
        /// measured zero.
        /// </summary>
        [Writable("plates", "r8")]
        public double? Plates { get; set; }

        [Writable("plates_per_meter", "r8")]
        public double? PlatesPerMeter { get; set; }

        [Writable("asymmetry", "r8")]
        public double? Asymmetry { get; set; }

        [Writable("resolution", "r8")]
        public double? Resolution { get; set; }

        [Writable("width_50", "r8")]
        public double? Width50 { get; set; }

        [Writable("retention_coeff", "r8")]
        public double? RetentionCoeff { get; set; }

        protected override object SelfToNative(object target, object parentResult)
        {
            return null;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            return null;
        }
    }
}
