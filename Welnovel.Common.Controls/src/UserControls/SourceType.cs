namespace Welnovel.Controls.Common.UserControls
{
    /// <summary>
    /// Whether a source is the root or relative.
    /// </summary>
    public enum SourceType
    {
        Root,
        Relative
    }
}
