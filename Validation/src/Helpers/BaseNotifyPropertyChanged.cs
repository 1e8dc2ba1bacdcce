using System;
using System.ComponentModel;

namespace Validation.Helpers
{
    /// <summary>
    /// Base of the protocol's model classes: raises PropertyChanged for the bindings of the document.
    /// The event is not serialized with the model.
    /// </summary>
    [Serializable]
    public class BaseNotifyPropertyChanged : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
