namespace Welnovel.Controls.Common.UserControls
{
    /// <summary>
    /// Internal choice between a border brush and a foreground brush.
    /// </summary>
    internal enum CheckedConvertType
    {
        BorderBrush,
        ForegroundBrush
    }
}
