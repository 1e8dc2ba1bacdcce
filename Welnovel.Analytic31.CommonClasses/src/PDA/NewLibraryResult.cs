/*
 * Outcome of creating a new library: success, the file already exists, or an error.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses.PDA
{
    public enum NewLibraryResult
    {
        [Description("Ок")]
        Ok,
        [Description("Файл уже существует")]
        FileAlreadyExists,
        [Description("Ошибка")]
        Error
    }
}
