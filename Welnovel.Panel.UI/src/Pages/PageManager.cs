/*
 * Finds the panel pages by reflection and returns each one's shared Instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welnovel.Panel.UI.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    public static class PageManager
    {
        private static IEnumerable<IPanelPage> _pages;

        public static IEnumerable<IPanelPage> Pages
        {
            get
            {
                if (_pages != null)
                    return _pages;

                // Only the type list is built by ToArray; the Select that reads each static
                // Instance stays lazy. Every enumeration of Pages therefore re-reads Instance and
                // picks up pages rebuilt after Reset. Types without a public Instance property are
                // skipped.
                return _pages = Assembly.GetAssembly(typeof(IPanelPage)).GetTypes().Where(type => !type.IsInterface && typeof(IPanelPage).IsAssignableFrom(type)).ToArray().Select(type => type.GetProperty("Instance")).Where(prop => prop != null).Select(prop =>prop.GetValue(null, null)).OfType<IPanelPage>();
            }
        }
    }
}
