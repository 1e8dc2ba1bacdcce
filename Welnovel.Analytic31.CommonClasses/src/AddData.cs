/*
 * Carries one of two payloads, an MSDSearchResult or a polymer Stream. Each constructor fills only
 * its own property and leaves the other null, though both remain settable.
 */
using System.IO;
using Welnovel.A4MSD.SearchResult;

namespace Welnovel.Analytic31.CommonClasses
{
    public class AddData 
    {
        public AddData(MSDSearchResult msdSearchResult)
        {
            MSDSearchResult = msdSearchResult;
        }
        public AddData(Stream polymer)
        {
            Polymer = polymer;
        }

        public MSDSearchResult MSDSearchResult { get; set; }

        public Stream Polymer { get; set; }
    }
}
