/*
 * Builds value/text pairs for combo boxes from a flat argument list, from plain strings numbered
 * by position, or from setting names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.UI.Properties;

namespace Welnovel.A4MSD.UI.Classes.ViewModel
{
    public class MSDComboBoxValue
    {
        public int Value { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Each int starts a new entry and the following string becomes its text. A string before
        /// the first int is skipped, and a second string overwrites the first. For example, (1,
        /// "A", 3, "B") yields {1, A} and {3, B}.
        /// </summary>
        public static MSDComboBoxValue[] Create(params object[] values)
        {
            var list = new List<MSDComboBoxValue>();
            MSDComboBoxValue cur = null;
            foreach (var value in values)
            {
                if (value is int)
                {
                    cur = new MSDComboBoxValue() { Value = (int)value };
                    list.Add(cur);
                }
                else if (cur != null && value is string)
                    cur.Text = value as string;
            }
            return list.ToArray();
        }

        public static MSDComboBoxValue[] CreateFromStrings(IEnumerable<string> values)
        {
            int i = 0;
            // The captured counter advances as ToArray enumerates, so values follow position from
            // 0: ["x", "y"] gives 0 and 1.
            return values.Select(value => new MSDComboBoxValue { Text = value, Value = i++ }).ToArray();
        }


        public static MSDComboBoxValue[] CreateSettingsValues(IEnumerable<string> values)
        {
            // Null or empty names are replaced with a resource text before numbering.
            return CreateFromStrings(from a in values
                                     select String.IsNullOrEmpty(a) ? Properties.Resources.MSDComboBoxValue_CreateSettingsValues_Текущая_настройка : a);
        }
    }
}
