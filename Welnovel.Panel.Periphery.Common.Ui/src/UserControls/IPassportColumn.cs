/*
 * Defines the kinds of passport column and an interface through which a column reports its kind.
 */
namespace Welnovel.Panel.Periphery.Common.Ui.UserControls
{
    public enum ColumnType
    {
        /// <summary>
        /// Mode is pinned to 0 and the rest count up implicitly, so Collect is 17; inserting or
        /// reordering members shifts these numbers.
        /// </summary>
        Mode = 0,
        Method,
        InstrumentMethod,
        Purpose,
        AnalysisTime,
        Analyst,
        SampleName,
        SampleVolume,
        SampleDilution,
        SamplingDate,
        SamplingPlace,
        Comments,
        Channels,
        Project,
        WriteAnalysis,
        CalibrationLevel,
        SampleNumber,
        Collect
    }

    public interface IPassportColumn
    {
        ColumnType ColumnType { get; }
    }
}
