/*
 * Carries the paths of the files to import; the array is stored as passed, not copied.
 */
namespace Welnovel.Analytic31.ViewModel
{
    class ImportParam
    {
        public ImportParam(string[] files )
        {
            Files = files;
        }
        /// <summary>
        /// Путь к файлам
        /// </summary>
        public string[] Files { get; private set; }
    }
}
