/*
 * Binding converter that turns a RAC into readable text, one element per line.
 */
using System;
using Welnovel.Controls.Common;
using System.Text;
using System.Globalization;
using Welnovel.Analytic31.RAC.Process;

namespace Welnovel.Analytic31.RAC.Process.UI
{
    public class RACConverter : ValueConverter
    {
        static RACConverter _instance;
        public static RACConverter Instance
        {
            // Created on first access and then reused.
            get { return _instance ?? (_instance = new RACConverter()); }
        }
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var rac = value as RAC;
            // Null or a value that is not a RAC gives an empty string instead of an error.
            if (rac == null)
                return string.Empty;
            var sb = new StringBuilder();
            // Each element's ToString goes on its own line, with a trailing newline; elements "A"
            // and "B" give "A", newline, "B", newline.
            foreach (var item in rac.Elements)
            {
                sb.AppendLine(item.ToString());
            }
            return sb.ToString();
        }
    }
}
