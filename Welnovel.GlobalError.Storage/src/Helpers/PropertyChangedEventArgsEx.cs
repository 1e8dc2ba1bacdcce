/*
 * Carries the previous and new values alongside the property name, so handlers that cast the
 * arguments can see what a change replaced.
 */
using System.ComponentModel;

namespace Welnovel.GlobalError.Storage.Helpers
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
