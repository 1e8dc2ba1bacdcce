/*
 * Holds one global informer and re-raises its property changes through the static Changed event.
 * Listeners subscribe once and keep receiving updates whichever informer is current.
 */
using System.ComponentModel;
using Welnovel.Panel.ModBus.Interfaces;

namespace Welnovel.Panel.ModBus.Helper
{
    public static class ModBusInformerProvider
    {
        private static IModBusInformer _informer;

        public static IModBusInformer Informer
        {
            get => _informer;
            set
            {
                // The previous informer is unhooked so that it stops forwarding changes after it
                // is replaced.
                if (_informer != null)
                {
                    _informer.PropertyChanged -= InformerPropertyChanged;
                }

                _informer = value;

                if (_informer != null)
                {
                    _informer.PropertyChanged += InformerPropertyChanged;
                    // An empty property name tells listeners that every property may have changed,
                    // so they re-read the new informer. Assigning null raises nothing.
                    RaiseChanged(_informer, new PropertyChangedEventArgs(""));
                }
            }
        }

        private static void InformerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseChanged(sender, e);
        }

        public static event PropertyChangedEventHandler Changed;

        private static void RaiseChanged(object sender, PropertyChangedEventArgs e)
        {
            Changed?.Invoke(sender, e);
        }
    }
}
