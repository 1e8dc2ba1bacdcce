/*
 * Property change arguments that also carry the values before and after the change, as filled in
 * by SetProperty and EndInit.
 */
using System.ComponentModel;

namespace Welnovel.Panel.Scheduler.Log.Helpers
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
