namespace Welnovel.Controls.Common.UserControls
{
    /// <summary>
    /// Editor value kinds, each named with an "et" prefix.
    /// </summary>
    public enum ValueType
    {
        etString,
        etBool,
        etInt,
        etDouble,
        etEnum,
        etReport
    }
}
