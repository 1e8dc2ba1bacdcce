/*
 * Enums and scaling constants shared by the autosampler register blocks. MotorStatus and
 * SyringeType rely on default numbering, so their member order matters.
 */
using Welnovel.VirtualChromatograph.Common.Attributes;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    public enum AutosamplerAxis
    {
        /// <summary>
        /// Explicit numbers, not declaration order, set each axis value.
        /// </summary>
        X = 3,
        Y = 0,
        InjectionNeedle = 2,
        AirNeedle = 1,
        Syringe = 5
    }

    public enum SyringeType
    {
        BigDrive,

        SmallDrive
    }

    public enum MotorStatus
    {
        Run,
        Idle
    }

    public static class Consts
    {
        public const float DepthCoef = 4027.7f;

        public const float DecimalCoef = 10f;

        public const float PositionCoef = 91.5f;

        public const float PercentsCoeff = 167.6f;
    }
}
