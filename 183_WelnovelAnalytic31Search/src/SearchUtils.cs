using System.Text.RegularExpressions;

namespace Welnovel.Analytic31.Search
{
    public static class SearchUtils
    {
        /// <summary>
        /// True when the text matches the search mask (SearchEngine's criteria); an empty field matches
        /// no mask.
        /// </summary>
        public static bool IsSatisfies(this string value, Regex regex)
        {
            return value != null && regex.IsMatch(value);
        }
    }
}
