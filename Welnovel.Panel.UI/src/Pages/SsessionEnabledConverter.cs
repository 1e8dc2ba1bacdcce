/*
 * Decides whether a session is enabled from its index and an array of instrument stages. The
 * result is false only when that session's stage is Service.
 */
using System;
using System.Globalization;
using System.Linq;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    internal class SsessionEnabledConverter : MultiConverterBase<SsessionEnabledConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter,
            CultureInfo culture)
        {
            // While any binding is still unset, the session is treated as enabled.
            if (values.Any(v => v == System.Windows.DependencyProperty.UnsetValue)) 
                return true;

            int sessionNum = (int) values[0];

            var stages = (InstrumentStage[]) values[1];

            // For example, with sessionNum 1 and stages[1] equal to Service, the result is false.
            return (stages[sessionNum] != InstrumentStage.Service);
        }
    }
}
