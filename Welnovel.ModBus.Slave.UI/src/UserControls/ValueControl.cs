/*
 * A TextBlock whose Text shows the data context's Value property after passing it through a
 * caller-supplied delegate, for example to format a register value.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    public class ValueControl : TextBlock
    {
        public ValueControl(Func<object, object> converter)
        {
            var binding = new Binding("Value")
                                   {
                                       Converter = new ValueConverter(converter)
                                   };
            SetBinding(TextProperty,  binding);
        }
    }
}
