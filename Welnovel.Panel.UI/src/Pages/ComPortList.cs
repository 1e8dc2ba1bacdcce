/*
 * Supplies the serial port names as a XAML markup extension that always provides the same shared
 * instance. Each enumeration calls SerialPort.GetPortNames again, so it lists the ports present at
 * that moment rather than a fixed snapshot.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Markup;

namespace Welnovel.Panel.UI.Pages
{
    /// <summary>
    /// Avoid null object.
    /// </summary>
    public class ComPortList : MarkupExtension, IEnumerable<string>
    {
        private static readonly ComPortList Instance = new ComPortList();

        public IEnumerator<string> GetEnumerator()
        {
            // The port array is fetched again on every enumeration and never cached.
            return ((IEnumerable<string>) SerialPort.GetPortNames()).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return Instance;
        }
    }
}
