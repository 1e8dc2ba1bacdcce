namespace Welnovel.Panel.UI.Behaviors
{
    /// <summary>
    /// Expander behavior
    /// </summary>
    public enum ExpanderBehavior
    {
        /// <summary>
        /// None
        /// </summary>
        None,
        /// <summary>
        /// OnlyOneExpanded
        /// </summary>
        OnlyOneExpanded,
        /// <summary>
        /// AllExpanded
        /// </summary>
        AllExpanded
    }
}
