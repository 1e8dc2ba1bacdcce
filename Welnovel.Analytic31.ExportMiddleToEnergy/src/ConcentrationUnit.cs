/*
 * Concentration units whose display labels come from their Description attributes.
 */
namespace Welnovel.Analytic31.ExportMiddleToEnergy
{
    using System.ComponentModel;

    public enum ConcentrationUnit
    {
        [Description("Об. %")]
        VOLUMEPERCENT,
        [Description("ppm")]
        PPM,
    }
}
