/*
 * Two rinse modes whose display names come from resource strings.
 */
using System.ComponentModel;

namespace Welnovel.Panel.Periphery.Common.Helpers
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum RinseType
    {
        FromAbove,
        FromVials
    }
}
