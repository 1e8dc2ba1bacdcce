/*
 * Concrete ISyringe with fixed speed levels 1 (min), 4 (safe) and 10 (max), and with volume
 * thresholds derived from MaxVolume. The speed cap drops to the safe level once a volume exceeds
 * half of MaxVolume; the washing volume is at least that half, and the safe volume is 30 percent
 * of MaxVolume. VolumeToSteps and SpeedTo turn a volume into rounded integers from MaxVolume,
 * ScaleLength and the caller's pp3 factor. Name keeps its first non-empty value in OriginalName,
 * so later renames, such as those Syringes applies, can be rebuilt from it.
 */
using System;
using Welnovel.PeripheryPlugin.Common.Properties;

namespace Welnovel.PeripheryPlugin.Common
{
    public class Syringe : ISyringe
    {
        public const int cSafeSpeed = 4;
        public const int cMaxSpeed = 10;
        public const int cMinSpeed = 1;
        public const double CriticalVolumeKoeff = 0.5;

        private string _name;

        public double CriticalVolume { get { return MaxVolume * CriticalVolumeKoeff; } }

        public int MinSpeed { get { return cMinSpeed; } }

        public int MaxSpeed { get { return cMaxSpeed; } }

        public int SafeSpeed { get { return cSafeSpeed; } }

        public int GetMaxSpeed(double volume)
        {
            // With MaxVolume 10, CriticalVolume is 5: volume 6 gives 4, while exactly 5 still
            // gives 10, because the test is strictly greater.
            return volume > CriticalVolume ? SafeSpeed : MaxSpeed;
        }

        public double GetSafeSpeed(double volume, double speed)
        {
            // With MaxVolume 10, volume 6 and speed 7 give 4, and volume 2 and speed 7 give 7.
            return Math.Min(GetMaxSpeed(volume), speed);
        }

        public double GetSampleWashingVolume(double volume)
        {
            // With MaxVolume 10, volume 2 gives 5 and volume 8 gives 8.
            return Math.Max(MaxVolume * CriticalVolumeKoeff, volume);
        }

        public double GetSafeVolume()
        {
            return MaxVolume * 0.3;
        }

        [System.ComponentModel.Localizable(false)]
        public string Guid
        {
            get;
            set;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // Only the first non-empty name is recorded, and the setter is private, so later
                // assignments change Name but not OriginalName.
                if (string.IsNullOrEmpty(OriginalName))
                {
                    OriginalName = value;
                }
            }
        }

        public string OriginalName
        {
            get;
            private set;
        }

        public double MaxVolume
        {
            get;
            set;
        }

        public double ScaleLength
        {
            get;
            set;
        }

        public double NeedleLength
        {
            get;
            set;
        }

        public double? MaxEvaporatorDepth
        {
            get;
            set;
        }

        public double? MaxSolventVialDepth
        {
            get;
            set;
        }

        public double? MaxVialDepth
        {
            get;
            set;
        }

        public bool IsAirSyringe
        {
            get;
            set;
        }

        private bool _isUpWashingEnabled;

        public bool IsUpWashingEnabled
        {
            // Air syringes never report up-washing, whatever was assigned.
            get { return !IsAirSyringe && _isUpWashingEnabled; }
            set { _isUpWashingEnabled = value; }
        }

        public bool IsEmpty
        {
            get;
            set;
        }

        public Syringe()
        {
            IsAirSyringe = false;
            IsUpWashingEnabled = false;
        }

        public short VolumeToSteps(double volume, double pp3)
        {
            // Volume is divided by pp3 * MaxVolume / ScaleLength and rounded half away from zero.
            // For example, MaxVolume 10, ScaleLength 54, pp3 1 and volume 5 give 5 / (10 / 54) =
            // 27.
            return (short)Math.Round(volume/(pp3*MaxVolume/ScaleLength), MidpointRounding.AwayFromZero);                
        }

        public ushort SpeedTo(double volume, double pp3)
        {                         
            // For example, ScaleLength 54, volume 100, pp3 1 and MaxVolume 10 give 5400 / 600 = 9;
            // halves round away from zero.
            return (ushort)Math.Round(ScaleLength*volume/(pp3*60*MaxVolume), MidpointRounding.AwayFromZero);
        }

        public override string ToString()
        {
            // Returns null for syringes whose Name was never set, such as Syringes.Empty.
            return Name;
        }


    }
}
