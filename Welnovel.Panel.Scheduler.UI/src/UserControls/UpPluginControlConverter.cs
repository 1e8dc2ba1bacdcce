using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// Преобразует значение произвольного устройства в упрваляющий контрол
    /// </summary>
    public class UpPluginControlConverter : MultiConverterBase<UpPluginControlConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null first value, such as an empty selection, shows no control.
            if (values[0] == null)
                return null;
            // Получение кооревой информации для интерфейса
            var deviceInfo = (KeyValuePair<IPeripheralDevice, IPeripheralPlugin>) values[0];
            // Если устройство не выбрано, то не выводим ничего
            if (deviceInfo.Key == null)
                return null;
            // Получение ссылки на интерфейс
            var pluginUI = PeripheralPluginUIManager.Instance[deviceInfo.Key.Id] as IPeripheralPluginUISpecialControls;
            if (pluginUI == null)
                return null;
            // Получение верхнего контрола
            return pluginUI.GetUpControl(deviceInfo.Key);
        }
    }
}
