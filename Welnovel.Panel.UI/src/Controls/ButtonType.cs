namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// OKCancelButtonControl Button Type.
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// Display Ok, Cancel word in buttons.
        /// </summary>
        Word,
        /// <summary>
        /// Display '...' in buttons.
        /// </summary>
        Dot
    }
}
