/*
 * Receives an untyped partial result, the same argument type that ICalculation.OnPartCalc passes.
 */
namespace Welnovel.Analytic31.Calculation
{
    public interface IPartCalcViewer
    {
        void SetPartCalc(object partCalc);
    }
}
