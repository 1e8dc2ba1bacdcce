/*
 * Exposes the machine's serial port names to XAML: the markup extension always returns one shared
 * instance, and enumerating that instance lists the ports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Markup;

namespace Welnovel.Panel.InterCom.UI
{
    internal class ComPortList : MarkupExtension, IEnumerable<string>
    {
        static readonly ComPortList Instance = new ComPortList();

        public IEnumerator<string> GetEnumerator()
        {
            // The port names are read again on every enumeration rather than cached, so each new
            // pass shows the ports present at that moment.
            return ((IEnumerable<string>)SerialPort.GetPortNames()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }
    }
}
