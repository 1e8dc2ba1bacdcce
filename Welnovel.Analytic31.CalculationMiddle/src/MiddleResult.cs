/*
 * Wraps the averaging result for hand-off: Data returns the result object itself, while Excel and
 * the IPackage view both return its Package.
 */
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses.CalcMiddle;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CalculationMiddle
{
    public class MiddleResult : CalcMiddleResult,
        IPackage, IExcel
    {
        public object Data { get { return this; } }
        public object Excel
        {
            get { return Package; }
        }

        ChromatogramPackage IPackage.Package
        {
            get { return Package; }
        }
    }
}
