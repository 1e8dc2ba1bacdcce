using System;
using System.Linq;
using System.ComponentModel;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses.Connection
{
    /// <summary>
    /// Хелпер для обработки каналов приходящих по сети (4_х канал как сенсор)
    /// </summary>
    public static class SensorHelper
    {
        /// <summary>
        /// Определение сенсора по его имени и типу
        /// </summary>
        /// <param name="channelName">Имя сенсора</param>
        /// <param name="channelType">Тип сенсора</param>
        /// <returns>Тип сенсора</returns>
        [Localizable(false)]
        public static string GetSensorId(string channelName, string channelType)
        {
            try
            {
                // A type that is already a known detector id wins over any prefix in the name.
                if (DetectorType.Items.Any(a => a == channelType)) return channelType;

                if (string.IsNullOrEmpty(channelName)) return channelType;
                // Names shorter than three characters have no prefix to match, so the given type
                // is kept.
                if (channelName.Length < 3) return channelType;

                // Only the first three characters matter; "ПИД-1" and "FID 2" both give "FID".
                string dName = channelName.Substring(0, 3);

                //сделано для генераторов тестовых данных в котором префиксы на английском
                if ((dName == "ПИД") || (dName == "FID")) return "FID";
                if ((dName == "ТИД") || (dName == "NPD")) return "NPD";
                if ((dName == "ФИД") || (dName == "PID")) return "PID";

                if ((dName == "ПФД") || (dName == "FPD")) return "FPD";
                if ((dName == "ЭЗД") || (dName == "ECD")) return "ECD";
                if ((dName == "ДТП") || (dName == "TCD")) return "TCD";
                if ((dName == "АЦП") || (dName == "ADC")) return "ADC";
                if ((dName == "ПРД") || (dName == "PDD")) return "PDD";
                if ((dName == "ДТХ") || (dName == "CCD")) return "CCD";
                if ((dName == "ГИД") || (dName == "HID")) return "HID";
                if ((dName == "МСД") || (dName == "MSD")) return "MSD";
                if ((dName == "ХЛД") || (dName == "CLD")) return "CLD";
                return channelType;
            }
            catch (Exception)
            {
                // Any failure yields an empty id rather than the given type.
                return string.Empty;
            }
        }
    }
}
