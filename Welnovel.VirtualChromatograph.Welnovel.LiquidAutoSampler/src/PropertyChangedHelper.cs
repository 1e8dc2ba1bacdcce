/*
 * Stores a new value into a backing field by reference and raises PropertyChanged for the given
 * name only when the value changed, comparing with Equals from whichever side is non-null.
 */
using System.ComponentModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
    public static class PropertyChangedHelper
    {
        public static void Raise<T>(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender,
            string property,
            T value, ref T target)
        {
            // Example: target 3 and value 3 return here with no event, while target 3 and value 5
            // fall through, store 5 and raise. Two nulls pass both checks, so null over null still
            // raises.
            if ((target != null) && target.Equals(value)) return;
	        if ((value != null) && value.Equals(target)) return;

	        target = value;

            if (handler == null)
            {
                return;
            }

            handler.Invoke(sender, new PropertyChangedEventArgs(property));
        }
    }
}
