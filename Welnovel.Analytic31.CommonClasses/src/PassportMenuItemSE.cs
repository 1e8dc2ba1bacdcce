/*
 * Flat, serializable form of a menu node, where NextId holds the Id values of the node's children
 * instead of references to them.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.CommonClasses
{
    public class PassportMenuItemSE
    {
        public int Id { get; set; }

        public int[] NextId { get; set; }

        public string Key { get; set; }

        public string Caption { get; set; }

        public PassportFieldSE[] PassportFields { get; set; }

        internal PassportMenuItem ToPassportMenuItem()
        {
            // NextId is not read here, so the rebuilt item has no children; PluginPassportFields
            // links them afterwards.
            return new PassportMenuItem { Caption = Caption, Key = Key, PassportFields = ToPassportFields() };
        }

        internal List<PassportField> ToPassportFields()
        {
            var fields = PassportFields;
            if (fields == null)
            {
                return null;
            }
            var list = new List<PassportField>();
            foreach (var field in fields)
            {
                list.Add(CommonClasses.PassportFields.ToPassportField(field));
            }
            return list;
        }
    }
}
