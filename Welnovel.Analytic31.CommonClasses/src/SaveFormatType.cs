/*
 * Save format: OldType without size optimization, NewType with size optimization.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public enum SaveFormatType
    {
        [Description("Без оптимизации размера")]
        OldType,
        [Description("С оптимизацией размера")]
        NewType
    }
}
