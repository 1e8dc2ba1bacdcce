/*
 * Lets a class raise PropertyChanged through an extension call that does nothing when nobody is
 * subscribed.
 */
using System.ComponentModel;

namespace Mxio.Helpers
{
    public static class PropertyChangedExtension
    {
        public static void Raise(this PropertyChangedEventHandler eventHandler, INotifyPropertyChanged sender, string property)
        {
            // A null delegate has no subscribers, and an extension method can still be called on
            // it, so callers need no null test of their own.
            if (eventHandler == null)
            {
                return;
            }
    
            eventHandler(sender, new PropertyChangedEventArgs(property));
        }
    }
}
