/*
 * Spike filter operator choices None, And and Or, shown through ResourceEnumConverter.
 */
namespace Welnovel.Msd.Communication.Scanning
{
    using System.ComponentModel;
    using Helpers;

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum Spike3DFilterOp
    {
        None = 0,
        And,
        Or,
    }
}
