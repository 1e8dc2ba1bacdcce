namespace Welnovel.A4MSD.SearchResult.Settings
{
    /// <summary>
    /// Тип пре-поиска.
    /// </summary>
    public enum PresearchType
    {
        /// <summary>
        /// Pre-search by the table; numbered after NISTPresearchType's Default, Fast, Off and
        /// MolecularMass (0-3), so PresearchTypeConverter's int comparison matches none of them.
        /// </summary>
        PresearchTable = 4
    }
}
