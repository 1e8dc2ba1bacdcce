/*
 * Enumerates named sections; None comes first, so it is the default value.
 */
namespace Welnovel.Analytic31.ASTMD2425
{
    public enum Sections
    {
        None,
        SF,
        TableK,
        TableL,
        Formulas
    }
}
