/*
 * Parses a vial string with Vial.Compile and yields each group's Number. A null or empty string
 * gives null.
 */
using System;
using System.Globalization;
using System.Linq;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class VialsConverter : ConverterBase<VialsConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var v = value as string;
            if (string.IsNullOrEmpty(v))
                return null;
            // Select is lazy, so the parse result is projected again each time the binding target
            // enumerates it.
            return Vial.Compile(v).Select(g => g.Number);
        }
    }
}
