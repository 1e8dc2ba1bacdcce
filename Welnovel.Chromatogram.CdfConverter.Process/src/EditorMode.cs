/*
 * Declares two enums whose values are converted for display by ResourceEnumConverter, named in
 * each TypeConverter attribute.
 */
namespace Welnovel.Chromatogram.CdfConverter.Process {
    [System.ComponentModel.TypeConverter(typeof(Helpers.ResourceEnumConverter))]
    public enum EditorMode {
        Check,
        Script
    }

    [System.ComponentModel.TypeConverter(typeof(Helpers.ResourceEnumConverter))]
    public enum NamePartType {
        AnalysisDate,
        SamplingDate,
        ChromatogramNumber,
        SampleName,
        Analyst,
        SamplingPlace
    }
}
