using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
    /// <summary>
    /// Класс для нахождения ближайшей точки
    /// </summary>
    internal class Decimator3DChannel : ValueConverter
    {
        /// <summary>
        /// Массив хроматограмм
        /// </summary>
        private readonly Channel3D _channel3D;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="channel3D">Массив хроматограмм</param>
        public Decimator3DChannel(Channel3D channel3D)
        {
            _channel3D = channel3D;
        }

        /// <summary>
        /// Метод преобразования исходного значения в выходное значение для использования целевым привязанным свойством как в однонаправленных, так и в двунаправленных привязках данных
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed double and parameter a DecimateType, or the casts throw.
            var sourceValue = (double)value;

            switch ((DecimateType)parameter)
            {
                case DecimateType.MarkerX:
                    // Snaps a marker's X to the nearest scan time in the channel, and its Y to the
                    // nearest wavelength.
                    return _channel3D.NearestTime(sourceValue);

                case DecimateType.MarkerY:
                    return _channel3D.NearestWave(sourceValue);

                default:
                    // Any other parameter leaves the target unchanged.
                    return Binding.DoNothing;
            }
        }

        /// <summary>
        /// Метод преобразования значения из цели привязки в источник привязки для двунаправленных привязок данных
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is passed back unsnapped; snapping happens only in the source-to-target
            // direction.
            return (double)value;
        }
    }
}
