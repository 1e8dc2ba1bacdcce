/*
 * Describes a syringe of the 24-vial autosampler and converts between sample volume, piston steps
 * and piston speed. PP3, the max volume and the scale length together fix the volume moved per
 * step, and 60 times that per step rate turns a piston frequency in Hz into volume per minute.
 * Speed limits depend on whether it is an air syringe. Instances come from the hardware
 * configuration frame or wrap a stock Syringe.
 */
using System;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.AS2M;


namespace Welnovel.Periphery.AS2M24
{
    public class AS24Syringe : ISyringe
    {
        public const double MinSpeedInHz = 1;

        public const double MaxSpeedInHz = 3000;

        public const double AirSyringeMaxSpeedInHz = 185.2;

        public AS24Syringe()
        {
        }

        public AS24Syringe(AS24ConfigCadr hardConfig)
        {
            Type = hardConfig.SyringeType;
            IsUpWashingEnabled = hardConfig.IsWashUp;
            IsAirSyringe = hardConfig.IsAirSyringe;
            MaxVolume = hardConfig.SyringeVolume;
            ScaleLength = hardConfig.SyringeScaleLength;
            NeedleLength = hardConfig.NeedleLength;
            MaxEvaporatorDepth = hardConfig.MaxEvaporatorDepth;
            MaxSolventVialDepth = hardConfig.MaxSolventVialDepth;
            // Only this constructor takes PP3 from outside. Instances built from a Syringe keep
            // AS24_PP3 until PP3 is set.
            _pp3 = hardConfig.PP3;
        }

        public AS24Syringe(Syringe syringe)
        {
            Name = syringe.Name;
            Guid = syringe.Guid;
            OriginalName = syringe.OriginalName;
            IsUpWashingEnabled = syringe.IsUpWashingEnabled;
            IsAirSyringe = syringe.IsAirSyringe;
            MaxVolume = syringe.MaxVolume;
            ScaleLength = syringe.ScaleLength;
            NeedleLength = syringe.NeedleLength;
            MaxEvaporatorDepth = syringe.MaxEvaporatorDepth;
            MaxSolventVialDepth = syringe.MaxSolventVialDepth;
        }

        public double PP3 { get => _pp3; set => _pp3 = value; }

        private double _pp3 = AS24Config.AS24_PP3;

        public string Name { get; set; }

        public int Type { get; set; }

        /// <summary>
        /// Above this volume, a liquid syringe is limited to SafeSpeed. An air syringe is never
        /// limited, since its critical volume is its full volume.
        /// </summary>
        public double CriticalVolume
            => IsAirSyringe ? MaxVolume : 0.5 * MaxVolume;

        /// <summary>
        /// Hertz times the volume per step (pp3·MaxVolume/ScaleLength) times 60 gives volume per
        /// minute. For example, pp3 0.135, MaxVolume 10 and ScaleLength 60 give 1.35 per Hz, so
        /// MinSpeed is 1, MaxSpeed is 4050 (or 250 for an air syringe), and SafeSpeed is 1620.
        /// </summary>
        public int MinSpeed => (int)Math.Round(MinSpeedInHz * _pp3 * 60.0 * MaxVolume / ScaleLength,
            MidpointRounding.AwayFromZero);

        public double MaxSpeedDbl =>
            (IsAirSyringe ? AirSyringeMaxSpeedInHz : MaxSpeedInHz) * _pp3 * 60.0 * MaxVolume / ScaleLength;

        public int MaxSpeed => (int)Math.Round(MaxSpeedDbl, MidpointRounding.AwayFromZero);

        public int SafeSpeed => (int)Math.Round(0.4 * MaxSpeedDbl, MidpointRounding.AwayFromZero);

        public string Guid { get; set; }

        public string OriginalName { get; set; }

        public double MaxVolume { get; set; }

        public double ScaleLength { get; set; }

        public double NeedleLength { get; set; }

        public double? MaxSolventVialDepth { get; set; }

        public double? MaxEvaporatorDepth { get; set; }

        public double? MaxVialDepth => IsAirSyringe ? 14 : (double?)null;

        public bool IsAirSyringe { get; set; }

        public bool IsUpWashingEnabled { get; set; }

        public bool IsEmpty => false;

        /// <summary>
        /// For example, a 10-unit liquid syringe drawing 6 units is capped at SafeSpeed, 1620,
        /// instead of 4050.
        /// </summary>
        public int GetMaxSpeed(double volume)
        {
            return (volume > CriticalVolume && !IsAirSyringe) ? SafeSpeed : MaxSpeed;
        }

        /// <summary>
        /// Adds 10% of the full volume, capped at the full volume. For a 10-unit syringe, 3 becomes
        /// 4 and 9.5 becomes 10.
        /// </summary>
        public virtual double GetSampleWashingVolume(double volume)
        {
            double min = MaxVolume * 0.1;
            return Math.Min(volume + min, MaxVolume);
        }

        public double GetSafeVolume()
        {
            return IsAirSyringe ? MaxVolume : (MaxVolume * 0.3);
        }

        public double GetSafeSpeed(double volume, double speed)
        {
            return Math.Min(GetMaxSpeed(volume), speed);
        }

        public ushort SpeedTo(double volume)
        {
            return SpeedTo(volume, _pp3);
        }

        /// <summary>
        /// Inverse of the speed formula: it turns volume per minute into piston Hz. For example,
        /// 1620 with pp3 0.135, MaxVolume 10 and ScaleLength 60 gives 1200 Hz. The result is
        /// clamped to at least 1 and at most 185 for air syringes or 3000 for others.
        /// </summary>
        public ushort SpeedTo(double volume, double pp3)
        {
            ushort speedHz = (ushort)Math.Round((ScaleLength * volume) / (pp3 * 60.0 * MaxVolume),
                MidpointRounding.AwayFromZero);
            if (speedHz < 1) return 1;
            if (IsAirSyringe && speedHz > AirSyringeMaxSpeedInHz) return 185;
            if (!IsAirSyringe && speedHz > MaxSpeedInHz) return 3000;
            return speedHz;
        }

        /// <summary>
        /// Divides the volume by the volume per step and rounds half away from zero. For example, 5
        /// units with pp3 0.135, MaxVolume 10 and ScaleLength 60 gives 5 / 0.0225, which is 222.2,
        /// rounded to 222 steps.
        /// </summary>
        public short VolumeToSteps(double volume, double pp3)
        {
            return (short)Math.Round(volume / (pp3 * MaxVolume / ScaleLength),
                MidpointRounding.AwayFromZero);
        }

        public override string ToString()
        {
            // Syringes built from a hardware frame get no Name, so this returns null for them.
            return Name;
        }
    }
}
