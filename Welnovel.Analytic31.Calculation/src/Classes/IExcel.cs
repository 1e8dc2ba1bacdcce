/*
 * Exposes two untyped objects, Data and Excel, which callers must cast before use.
 */
namespace Welnovel.Analytic31.Calculation.Classes
{
    public interface IExcel
    {
        object Data { get; }
        object Excel { get; }
    }
}
