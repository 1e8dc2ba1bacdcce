/*
 * Maps a COM port number to its index among the port names from a ComPortList passed as the
 * converter parameter, and maps an index back to a port number. Without a ComPortList parameter,
 * both directions return null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    internal class ComPortConverter : ConverterBase<ComPortConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be an int port number; for example 3 becomes "COM3".
            var selectedItem = (int) value;

            var ports = parameter as ComPortList;
            if (ports == null)
                return null;

            var comPorts = new List<string>(ports);
            // With ports ["COM1","COM3"] and value 3 the result is 1; a port that is not present
            // gives -1.
            return comPorts.IndexOf("COM" + selectedItem);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ports = parameter as ComPortList;
            if (ports == null)
                return null;

            var comPorts = new List<string>(ports);
            var index = (int) value;
            // An index of -1 or past the end leaves the source unchanged instead of throwing.
            if (index < 0 || index >= comPorts.Count)
                return Binding.DoNothing;
            // Strips the prefix to recover the number, so index 1 in ["COM1","COM3"] gives 3.
            return Int32.Parse(comPorts[index].Replace("COM", ""));
        }
    }
}
