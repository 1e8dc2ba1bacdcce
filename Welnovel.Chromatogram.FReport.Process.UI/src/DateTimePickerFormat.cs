/*
 * Named display formats for a date and time picker.
 */
namespace Welnovel.Chromatogram.FReport.Process.UI
{
    public enum DateTimePickerFormat
    {
        Long,
        Short,
        Time,
        Custom
    }
}
