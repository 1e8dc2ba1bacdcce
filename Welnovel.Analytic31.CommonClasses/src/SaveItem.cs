/*
 * Holds the arrays stored by PluginPassportFields; each setter turns its sequence into an array
 * and returns this, so the calls chain. A null sequence makes ToArray throw.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.CommonClasses
{
    public class SaveItem
    {

        public PassportMenuItemSE[] MenuItems { get; set; }

        public PassportFieldSE[] PassportFields { get; set; }

        public SaveItem SetMenuItems(IEnumerable<PassportMenuItemSE> menuItems)
        {
            MenuItems = menuItems.ToArray();
            return this;
        }

        public SaveItem SetPassportFields(IEnumerable<PassportFieldSE> passportFields)
        {
            PassportFields = passportFields.ToArray();
            return this;
        }
    }
}
