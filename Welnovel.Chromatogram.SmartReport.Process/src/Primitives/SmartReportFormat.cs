/*
 * Seven report output formats, from Pdf to Xps.
 */
namespace Welnovel.Chromatogram.SmartReport.Process.Primitives
{
    public enum SmartReportFormat
    {
        Pdf,
        Xlsx,
        Html,
        Csv,
        Txt,
        Ods,
        Xps
    }
}
