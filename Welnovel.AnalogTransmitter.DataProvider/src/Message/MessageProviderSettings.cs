/*
 * Holds the name of the window message a MessageProvider listens for, starting from a built-in
 * default. A change goes through SetProperty, and the resulting PropertyChanged makes the provider
 * register the new name.
 */
using System;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;

namespace Welnovel.AnalogTransmitter.DataProvider.Message
{
    [Serializable]
    public class MessageProviderSettings : NotifyPropertyChanged
    {
        // --- Fields ---

        private const string AlarmMessageName = "WM_TRANSMITTERALARM";
        private string _messageName = AlarmMessageName;

        // --- Public properties ---

        public string MessageName
        {
            get { return _messageName; }
            set { SetProperty(ref _messageName, value, "MessageName"); }
        }
    }
}
