/*
 * Holds one string constant equal to the containing namespace name.
 */
namespace Welnovel.Analytic31.ExportMiddleToEnergy
{
    public static class ExportMiddleToEnergyExtensionIDs
    {
        public const string ExportMiddleToEnergyExtensionId = "Welnovel.Analytic31.ExportMiddleToEnergy";
    }
}
