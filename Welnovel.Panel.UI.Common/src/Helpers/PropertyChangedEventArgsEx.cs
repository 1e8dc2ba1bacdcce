/*
 * Extends standard property-change event data with the property's old and new values, which are
 * fixed at construction.
 */
using System.ComponentModel;

namespace Welnovel.Panel.UI.Common.Helpers
{
	public class PropertyChangedEventArgsEx : PropertyChangedEventArgs
	{
		public object OldValue { get; private set; }
		public object NewValue { get; private set; }

		public PropertyChangedEventArgsEx(string property, object oldValue, object newValue) : base(property)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}
	}
}
