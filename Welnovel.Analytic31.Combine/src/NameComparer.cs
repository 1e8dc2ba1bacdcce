/*
 * Compares component names either exactly or, on request, by whether both resolve to the same
 * non-null entry in the shared Components table, which must be set beforehand.
 */
using Welnovel.Reference;namespace Welnovel.Analytic31.Combine.Calculations
{
    public static class NameComparer
    {
        internal static Components Components { get; set; }
        public static bool NullableEquals(string x, string y, bool useReference = false)
        {
            if (x == y) return true;
            if (!useReference) return false;
            var xComponent = Components[x];
            return !ReferenceEquals(xComponent, null) && ReferenceEquals(xComponent, Components[y]);
        }
    }
}
