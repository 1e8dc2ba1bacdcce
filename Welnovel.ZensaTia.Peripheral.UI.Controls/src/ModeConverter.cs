/*
 * Converts a mode id into that mode's name. values[0] is the id and values[1] the Modes
 * collection, and the result is null when either is missing or nothing matches.
 */
using Welnovel.Controls.Common;
using Welnovel.Panel.UI.Common.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZensaTia.Peripheral.UI.Controls
{
    internal class ModeConverter : MultiConverterBase<ModeConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var id = values[0] as string;
            var modes = values[1] as Modes;
            if (id == null || modes == null)
                return null;

            // If ids repeat, the first matching mode wins.
            var mode = modes.FirstOrDefault(m => m.Id == id);
            if (mode != null)
                return mode.Name;

            return null;
        }
    }
}
