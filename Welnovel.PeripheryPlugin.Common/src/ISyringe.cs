/*
 * Describes a syringe: its capacity, scale and needle lengths, speed bounds and optional depth
 * limits. It also has methods that derive a speed cap, washing and safe volumes, and integer step
 * and speed values from a volume and a pp3 factor. Syringe implements it, and Syringes keeps such
 * objects in a collection looked up by Guid.
 */
namespace Welnovel.PeripheryPlugin.Common
{
    public interface ISyringe
    {
        string Name { get; }

        double CriticalVolume { get; }

        int MinSpeed { get; }

        int MaxSpeed { get; }

        int SafeSpeed { get; }

        string Guid { get; }

        string OriginalName { get; }

        double MaxVolume { get; }

        double ScaleLength { get; }

        double NeedleLength { get; }

        double? MaxEvaporatorDepth { get; }

        double? MaxSolventVialDepth { get; }

        double? MaxVialDepth { get; }

        bool IsAirSyringe { get; }

        bool IsUpWashingEnabled { get; }

        bool IsEmpty { get; }

        int GetMaxSpeed(double volume);

        double GetSampleWashingVolume(double volume);

        double GetSafeVolume();

        double GetSafeSpeed(double volume, double speed);

        ushort SpeedTo(double volume, double pp3);

        short VolumeToSteps(double volume, double pp3);
    }
}
