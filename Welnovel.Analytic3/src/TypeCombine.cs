/*
 * Declares four values: ProcessBySample, Prev, Standart and Planner.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic3
{
    public enum TypeCombine
    {
        ProcessBySample,

        Prev,

        Standart,

        Planner

    }


}
