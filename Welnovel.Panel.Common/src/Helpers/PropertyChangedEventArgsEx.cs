/*
 * Change event arguments that also carry the previous and new values, so handlers can compare them
 * without reading the source again.
 */
using System.ComponentModel;

namespace Welnovel.Panel.Common.Helpers
{
    public class PropertyChangedEventArgsEx : PropertyChangedEventArgs
    {
        public object OldValue { get; private set; }
        
        public object NewValue { get; private set; }

        public PropertyChangedEventArgsEx(string property, object oldValue, object newValue)
            : base(property)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
