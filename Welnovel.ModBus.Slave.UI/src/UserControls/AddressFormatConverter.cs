/*
 * Formats a register address for a grid cell and parses edited text back. Each call asks the
 * supplied getter for the current AddressType, so one converter instance follows later changes of
 * the table's setting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Welnovel.ModBus.Slave.UI.Helpers;
using Welnovel.ModBus.Slave.UI.Interfaces;

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    internal class AddressFormatConverter : IValueConverter
    {
        private readonly Func<AddressType> _addressTypeGetter;

        public AddressFormatConverter(Func<AddressType> addressTypeGetter)
        {
            _addressTypeGetter = addressTypeGetter;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return null;

                var val = System.Convert.ToInt32(value);
                switch (_addressTypeGetter())
                {
                    case AddressType.Decimal:
                        // Decimal pads to five digits and hex to four upper-case digits, e.g. 42
                        // becomes "00042" or "002A"; larger values just get more digits.
                        return val.ToString("D5");
                    case AddressType.Hex:
                        return val.ToString("X4");
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch
            {
                // Any failure, including an AddressType with no case here, returns
                // Binding.DoNothing so the cell keeps its current text.
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var str = value as string;
                // An emptied cell writes address 0 back to the source.
                if (string.IsNullOrEmpty(str))
                    return 0;

                switch (_addressTypeGetter())
                {
                    case AddressType.Decimal:
                        return int.Parse(str);
                    case AddressType.Hex:
                        // Hex text is read as digits only, e.g. "002A" gives 42; text that fails
                        // to parse returns Binding.DoNothing and the source keeps its old address.
                        return int.Parse(str, System.Globalization.NumberStyles.HexNumber);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch
            {
                return Binding.DoNothing;
            }
        }
    }
}
