/*
 * Six values naming sample and report fields, from SampleName to Analyst, converted through
 * ResourceEnumConverter.
 */
using System.ComponentModel;

namespace Welnovel.Chromatogram.SmartReport.Process.Primitives
{
    [TypeConverter(typeof(Helpers.ResourceEnumConverter))]
    public enum SmartReportFileTags
    {
        SampleName,
        SamplingPlace,

        SamplingDate,

        AnalysisDate,

        ReportDate,
        Analyst
    }
}
