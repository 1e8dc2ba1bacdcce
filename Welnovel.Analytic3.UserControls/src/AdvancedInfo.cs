/*
 * Carries optional extra content for the about dialog: a product name that Show uses in place of
 * the entry assembly's title, and name/value rows.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic3.UserControls
{
    /// <summary>
    /// Дополнительная информация для диалога About
    /// </summary>
    public class AdvancedAboutInfo
    {
        public AdvancedAboutInfo()
        {
            AdvancedItems=new List<AdvancedItem>();
        }

        public string Product { get; set; }
        /// <summary>
        /// Never throws, because the constructor creates the list and its setter is private.
        /// </summary>
        public bool HaveAdvancedInfo{get { return AdvancedItems.Any(); }}
        public List<AdvancedItem> AdvancedItems { get; private set; }
    }

    public class AdvancedItem
    {
        public AdvancedItem(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
