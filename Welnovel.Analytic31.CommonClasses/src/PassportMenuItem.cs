/*
 * One node of a passport menu tree: List holds the child nodes and PassportFields holds the node's
 * own fields, created on first use. ToPassportMenuItemSE turns a node, without its children, into
 * the flat serializable form under a given id.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.CommonClasses
{
    public class PassportMenuItem
    {
        internal List<PassportField> PassportFields { get; set; }

        internal List<PassportField> GetPassportFieldList()
        {
            return PassportFields ?? (PassportFields = new List<PassportField>());
        }

        public string Key { get; set; }

        public string Caption { get; set; }

        public PassportMenuItem[] GetMenuItems()
        {
            return List.ToArray();
        }

        public void AddPassportField(PassportField field, List<string> oldKeys = null)
        {
            var fields = GetPassportFieldList();
            // A field is matched by the same Path or by a Path listed in oldKeys; a match is
            // updated in place through Copy instead of a second entry being added.
            var filedPassport = fields.FirstOrDefault(a => a.Path == field.Path || (oldKeys != null && oldKeys.Contains(a.Path)));
            if (filedPassport == null)
            {
                fields.Add(field);
                return;
            }
            filedPassport.Copy(field);
        }

        public PassportField[] GetPassportFields()
        {
            var property = PassportFields;
            // Returns null, not an empty array, while no field was ever added.
            return property == null ? null : property.ToArray();
        }

        internal PassportMenuItem CreateMenuItem(string caption)
        {
            // The new item is not added to this node's List.
            return new PassportMenuItem { Caption = caption };
        }

        internal PassportMenuItemSE ToPassportMenuItemSE(int id)
        {
            return new PassportMenuItemSE
            {
                Id = id,
                Caption = Caption,
                Key = Key,
                PassportFields = ToPassportFieldsSE()
            };
        }

        private PassportFieldSE[] ToPassportFieldsSE()
        {
            var property = PassportFields;
            if (property == null)
            {
                return null;
            }
            var fields = new List<PassportFieldSE>();
            foreach (var passportField in property)
            {
                fields.Add(CommonClasses.PassportFields.ToPassportFieldSE(passportField));
            }
            return fields.ToArray();
        }
        /// <summary>
        /// Child nodes; GetMenuItems returns them as a new array.
        /// </summary>
        internal List<PassportMenuItem> List = new List<PassportMenuItem>();
    }
}
