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
        AllExpanded,
        // Earlier names of the same behaviours, used by the parameter grids.
        On = OnlyOneExpanded,
        Off = None,
        AsGroup = OnlyOneExpanded,
        AsGrid = AllExpanded,
        Static = AllExpanded,
        Default = OnlyOneExpanded
    }
}
