/*
 * Holds a shared message constant, compiled into each referencing assembly at build time.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public static class Consts
    {
        public const string NeedToSave = "This chromatogram is need to be saved";
    }
}
