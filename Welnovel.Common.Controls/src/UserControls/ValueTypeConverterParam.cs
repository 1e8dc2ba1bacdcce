namespace Welnovel.Controls.Common.UserControls
{
    /// <summary>
    /// Internal choice between row and column.
    /// </summary>
    internal enum ValueTypeConverterParam
    {
        Row,
        Column
    }
}
