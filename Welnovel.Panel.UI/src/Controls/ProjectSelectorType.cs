namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// ProjectSelectorType's value
    /// </summary>
    public enum ProjectSelectorType
    {
        /// <summary>
        /// ProjectSelector as dialog window
        /// </summary>
        Dialog,
        /// <summary>
        /// ProjectSelector as popup 
        /// </summary>
        Popup
    }
}
