/*
 * Extends ICalculation with one read-only member exposing a ChromatogramPackage; implementers
 * decide how the package is supplied.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.ExportMiddleToEnergy
{
    public interface ICalculationMiddle : ICalculation
    {
        /// <summary>
        /// Пакет хроматограммы
        /// </summary>
        ChromatogramPackage Package
        { get;}
    }
}
