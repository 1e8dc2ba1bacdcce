/*
 * Enumerations for method list kind, direction of record navigation, and what a cache list
 * currently holds.
 */
using System.Xml.Serialization;

namespace Welnovel.Chromatogram.Project
{
    public enum MethodsType
    {
        Favorites,
        Instrumental
    }

    public enum NavigateTo
    {
        First,
        Prior,
        Next,
        Last
    }

    public enum CacheListType
    {
        /// <summary>
        /// Кеш не заполнен
        /// </summary>
        None,
        Chromatograms,
        ChromatogramsAndMsd
    }
}
