namespace Welnovel.Analytic31.Calculation.Classes
{
    /// <summary>
    /// Marks a calculation that is run and shown inside the chromatogram view (Extensions.IsCalcInView).
    /// </summary>
    public interface ICalulationInView
    {
    }
}
