/*
 * Base for view models raising PropertyChanged for several property names in one call.
 */
using System.ComponentModel;

namespace Welnovel.A4MSD.UI.Classes
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(params string[] propertyNames)
        {
            // The local copy keeps the null check and the calls on one delegate instance.
            PropertyChangedEventHandler eve = PropertyChanged;
            if (eve != null)
            {
                foreach (string propName in propertyNames)
                {
                    eve(this, new PropertyChangedEventArgs(propName));
                }
            }
        }
    }
}
