/*
 * Six report header fields with fixed numeric values, shown through ResourceEnumConverter.
 */
using System.ComponentModel;

namespace Welnovel.Chromatogram.FReport.Process
{
    [TypeConverter(typeof(Helpers.ResourceEnumConverter))]
    public enum ReportFileTags
    {
        SampleName=0,
        SamplingPlace=1,
        SamplingDate=2,
        AnalysisDate=3,
        ReportDate=4,
        Analyst=5

    }
}
