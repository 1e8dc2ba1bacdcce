using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// Конвертер, включающий вкладку устройства в процесе проигрывания последовательности 
    /// с проверкой на метод замещения управляющего компонента UI (Реализация интерфейса IReplaceControlAllow)
    /// </summary>
    internal class TabEnabledConverter : MultiConverterBase<TabEnabledConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The tab is disabled only when values[0] is exactly true and values[1] is not true;
            // any other input, UnsetValue included, keeps it enabled.
            return !true.Equals(values[0]) || true.Equals(values[1]);
        }
    }
}
