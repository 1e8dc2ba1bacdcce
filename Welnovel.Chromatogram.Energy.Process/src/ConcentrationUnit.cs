namespace Welnovel.Chromatogram.Energy.Process
{
    using System.ComponentModel;

    /// <summary>
    /// Unit of the concentrations written to the transformer database (EnergySettings.UnitConcentration);
    /// the Description texts are the labels the editor shows (EnumToCollectionConverter). Analytic 3.1's
    /// export to the same database (Welnovel.Analytic31.ExportMiddleToEnergy) has the same enum in its own namespace.
    /// </summary>
    public enum ConcentrationUnit
    {
        [Description("Об. %")]
        VOLUMEPERCENT,
        [Description("ppm")]
        PPM,
    }
}
