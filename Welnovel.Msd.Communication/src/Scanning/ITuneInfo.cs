/*
 * Read-only tune metadata, where ionization type is held as a char and polarity as a signed byte.
 */
namespace Welnovel.Msd.Communication.Scanning
{
    using System;

    public interface ITuneInfo
    {
        string InstrumentId { get; }

        DateTime TimeStamp { get; }

        char IonizationType { get; }

        sbyte IonizationPolarity { get; }

        double RfDetectorTemperature { get; }
    }
}
