/*
 * Holds the stored metadata of one report template: its file, type name, id and sort order.
 */
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Calculation.Classes
{
    public class CacheRepTemplate
    {
        public string Id { get; set; }
        public string FileName { get; set; }
        public int Order { get; set; }

        public string TypeName { get; set; }
    }
}
