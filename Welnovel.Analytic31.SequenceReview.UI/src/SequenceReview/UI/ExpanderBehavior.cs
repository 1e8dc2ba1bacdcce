namespace Welnovel.Analytic31.SequenceReview.UI
{
    /// <summary>
    /// How GroupExpanderBehavior keeps the group expanders of a DataGrid.
    /// </summary>
    public enum ExpanderBehavior
    {
        None,
        OnlyOneExpanded,
        AllExpanded,
    }
}
