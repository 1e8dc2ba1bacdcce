/*
 * Single project storage layout: the original folders-and-files structure.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public enum ProjectStorageType
    {
        [Description("Оригинальный с папками и файлами")]
        OriginalFoldersAndFiles
    }
}
