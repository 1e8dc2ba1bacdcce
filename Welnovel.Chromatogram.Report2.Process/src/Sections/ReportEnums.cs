using System.ComponentModel;

namespace Welnovel.Chromatogram.Report2
{
    /// <summary>How the chromatogram section draws its charts: one chart per channel, all channels on one chart, or a thumbnail per peak.</summary>
    [TypeConverter(typeof(Sections.ResourceEnumConverter))]
    public enum ChromatogramRenderMode
    {
        One,
        All,
        Peaks
    }

    /// <summary>Page orientation of the report (A4: 21 cm wide portrait, 29.7 cm landscape).</summary>
    [TypeConverter(typeof(Sections.ResourceEnumConverter))]
    public enum PageOrientation
    {
        Portrait,
        Landscape
    }

    /// <summary>Diluent gas of the explosive diagram.</summary>
    [TypeConverter(typeof(Sections.ResourceEnumConverter))]
    public enum DiluentGas
    {
        N2,
        CO2
    }

    /// <summary>Flammable gases the explosive diagram sums: the first three (CH4, H2, CO) or all eight.</summary>
    [TypeConverter(typeof(Sections.ResourceEnumConverter))]
    public enum FlammableGasesList
    {
        G3,
        G8
    }
}
