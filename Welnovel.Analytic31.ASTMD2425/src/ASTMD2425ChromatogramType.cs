/*
 * Names the two chromatogram kinds handled here: aromatic and saturate.
 */
namespace Welnovel.Analytic31.ASTMD2425
{
    public enum ASTMD2425ChromatogramType
    {
        Aromatic,
        Saturate
    }
}
