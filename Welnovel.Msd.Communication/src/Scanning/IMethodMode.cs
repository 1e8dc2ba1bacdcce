/*
 * Two read-only mode switches of a method: fast SIM and electrometer.
 */
namespace Welnovel.Msd.Communication.Scanning
{
    internal interface IMethodMode
    {
        bool IsFastSim { get; }

        bool IsElectrometer { get; }
    }
}
