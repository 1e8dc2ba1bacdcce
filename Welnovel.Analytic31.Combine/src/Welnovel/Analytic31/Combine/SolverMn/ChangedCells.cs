/*
 * Holds an array of cell names as a settable property.
 */
namespace Welnovel.Analytic31.Combine.SolverMn
{
    public class ChangedCells
    {
        public string[] Names { get; set; }
    }
}
