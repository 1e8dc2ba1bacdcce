/*
 * Maps a ChargeStatus value to one of five brushes set as properties, for one-way bindings;
 * ConvertBack never writes anything back to the source.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.UI.PowerServiceReference;

namespace Welnovel.Panel.UI.Controls
{
    class BatteryFillConverter : IValueConverter
    {
        public Brush OffLine { get; set; }

        public Brush OffLineLow { get; set; }

        public Brush OffLineCritical { get; set; }

        public Brush OnLine { get; set; }

        public Brush Unknown { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A boxed ChargeStatus unboxes into the nullable, while null or a value of any other
            // type becomes null and falls back to ChargeStatus.Unknown.
            var state = (value as ChargeStatus?) ?? ChargeStatus.Unknown;
            switch (state)
            {
                case ChargeStatus.High:
                    return OffLine;
                case ChargeStatus.Low:
                    return OffLineLow;
                case ChargeStatus.Critical:
                    return OffLineCritical;
                case ChargeStatus.Charging:
                    return OnLine;
                // Unknown, any status not listed above, and a null or wrongly typed input all get
                // the Unknown brush, which is null if it was never set.
                default:
                    return Unknown;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
