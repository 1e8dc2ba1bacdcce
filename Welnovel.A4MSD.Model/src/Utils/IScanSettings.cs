/*
 * Read-only fast-scan flag together with an ionization code.
 */
namespace Welnovel.A4MSD.Model.Utils
{
    public interface IScanSettings
    {
        bool IsFastScan { get; }

        int IonizationType { get; }
    }
}
