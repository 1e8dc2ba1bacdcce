/*
 * Holds one GasGroup value in a static property shared across the whole process.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    public static class TypeOfGroup
    {
        public static GasGroup GroupTypeVar { get; set; }
    }
}
