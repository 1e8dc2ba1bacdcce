namespace Welnovel.Chromatogram.Report2.Process
{
    /// <summary>
    /// The editor a section parameter opens in the report settings (Welnovel.Chromatogram.Report2.Process.UI's section editor).
    /// </summary>
    public enum ActionId
    {
        None,
        SelectItem,
        SelectSeveralItems,
        SelectDir,
        SelectAndEditFile,
        AdvancedEditor,
        RoundAndTotals,
        SelectMultiLn,
        SelectDate,
        TextAsync
    }
}
