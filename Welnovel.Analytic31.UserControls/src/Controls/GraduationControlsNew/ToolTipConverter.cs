/*
 * Builds tooltip text from several bound values. Each non-empty string goes on its own line, and
 * values that are not strings are skipped. When the base check MakeStandartCheck rejects the
 * values, it returns Binding.DoNothing, so the tooltip keeps its previous value.
 */
using System;
using System.Globalization;

using System.Text;
using System.Windows.Data;

using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControlsNew
{
    public class ToolTipConverter : MultiValueConverter
    {
        #region свойство Instance

        private static ToolTipConverter _instance;

        public static ToolTipConverter Instance
        {
            get
            {
                return _instance ??
                       (_instance =
                        new ToolTipConverter());
            }
        }

        #endregion

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!MakeStandartCheck(values))
			{
                return Binding.DoNothing;
			}

			var text = new StringBuilder();
            foreach (object obj in values)
            {
                var str = obj as string;
                if (!string.IsNullOrEmpty(str))
                {
                    // AppendLine adds a line break after each part, including the last one; for
                    // example, "A" and "B" give "A", a line break, "B" and another line break.
                    text.AppendLine(str);
                }
            }

            return text.ToString();
        }
    }
}
