namespace Welnovel.Controls.Common.UserControls
{
    /// <summary>
    /// Layout choices: vertical, horizontal, or showing only the value.
    /// </summary>
    public enum LabeledViewType
    {
        Vertical,
        Horizontal,
        OnlyValue,
    }
}
