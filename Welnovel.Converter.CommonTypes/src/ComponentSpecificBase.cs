/*
 * Component-specific settings for reference peaks, calibration rejection, concentration limits,
 * effective volume, identification type and q calculation, all serialized through Writable
 * attributes.
 */
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.CommonTypes
{
    public abstract class ComponentSpecificBase : SpecificBase
    {
        [Writable("is_reper", "boolean")]
        public bool IsReper { get; set; }

        [Writable("is_cal_rej", "boolean")]
        public bool IsCalRej { get; set; }

        /// <summary>
        /// Both limits are nullable, so null means no limit was given.
        /// </summary>
        [Writable("min_concentration", "r8")]
        public double? MinConcentration { get; set; }

        [Writable("max_concentration", "r8")]
        public double? MaxConcentration { get; set; }

        [Writable("eff_volume", "r8")]
        public double? EffVolume { get; set; }

        [Writable("identify_type", "i4")]
        public int IdentifyType { get; set; }

        [Writable("is_q_calc", "boolean")]
        public bool IsQCalc { get; set; }
    }
}
