namespace Welnovel.Reference.Dialog
{
    /// <summary>
    ///   Parameter of a component shown on the tables tab (listed by MainWindow.TablesLoaded).
    /// </summary>
    public class DataUnit : DataUnitBase
    {
    }

    /// <summary>
    ///   Table of a component shown on the tables tab (listed by MainWindow.TablesLoaded).
    /// </summary>
    public class ExpandableDataUnit : DataUnitBase
    {
    }
}
