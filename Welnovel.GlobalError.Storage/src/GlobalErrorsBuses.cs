/*
 * Creates four buses, for channels 0 to 3, once per process through the static Instance, and
 * forwards each property change of any bus as one ItemChanged call carrying that bus.
 */
using System;

namespace Welnovel.GlobalError.Storage
{
    public class GlobalErrorsBuses
    {
        private const int MaxBusesCount = 4;
        private readonly GlobalErrorsBus[] _items;

        private GlobalErrorsBuses()
        {
            _items = new GlobalErrorsBus[MaxBusesCount];
            for (int i = 0; i < MaxBusesCount; i++)
            {
                _items[i] = new GlobalErrorsBus(i);
                _items[i].PropertyChanged += ItemPropertyChanged;
            }
        }

        private void ItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ItemChanged?.Invoke(sender as GlobalErrorsBus);
        }

        public event Action<GlobalErrorsBus> ItemChanged;
        public GlobalErrorsBus[] Items { get { return _items; } }

        public GlobalErrorsBus Get(int channel)
        {
            // An out-of-range channel, such as 4 or -1, returns null instead of throwing.
            if (channel < 0 || channel >= _items.Length) return null;
            return _items[channel];
        }

        public static GlobalErrorsBuses Instance { get; } = new GlobalErrorsBuses();
    }
}
