namespace Welnovel.Analytic31.Combine.Base
{
    /// <summary>
    /// Вид пика в расчете: обычный или суммарный (сумма нескольких пиков).
    /// </summary>
    public enum PeakType
    {
        Usual,
        Sum
    }
}
