namespace Welnovel.Controls.Common
{
    /// <summary>
    /// A predicate on a sender and an item, returning a bool.
    /// </summary>
    public delegate bool ReadOnlyDelegate(object sender, object item);
}
