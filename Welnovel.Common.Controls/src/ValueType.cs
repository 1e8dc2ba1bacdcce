namespace Welnovel.Controls.Common
{
    /// <summary>
    /// Value kinds, with vtUnknown first and therefore the default.
    /// </summary>
    public enum ValueType

    {
        vtUnknown,
        vtInt,
        vtDouble,
        vtString,
        vtDateTime,
        vtEnum,
        vtBool
    }
}
