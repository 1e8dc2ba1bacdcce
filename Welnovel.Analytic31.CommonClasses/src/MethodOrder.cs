/*
 * Sorts methods by nothing, by name, by creation date or by last write date.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public enum MethodOrder
    {
        None,
        ByName,
        ByCreateDate,
        ByWriteDate
    }
}
