/*
 * Maps keys to peripheral devices through a list of pairs guarded by a lock on that list, so
 * lookups scan linearly comparing keys with Equals, and entries keep insertion order. Reads return
 * arrays copied under the lock, so callers can enumerate them while other threads change the map.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Panel.Scheduler.Communication
{
    class DevicesDictionary<T>
    {
        private readonly List<KeyValuePair<T, IPeripheralDevice>> _devices = new List<KeyValuePair<T, IPeripheralDevice>>();

        public IPeripheralDevice this[T key]
        {
            get
            {
                lock (_devices)
                {
                    // A missing key yields the default pair, whose Value is null, so the getter
                    // returns null rather than throwing.
                    var device = _devices.FirstOrDefault(d => Equals(key, d.Key));
                    return device.Value;
                }
            }
            set
            {
                lock (_devices)
                {
                    var index = _devices.FindIndex(d => Equals(key, d.Key));
                    // A missing key gives a negative index and skips the removal. The replacement
                    // goes to the end of the list, which changes the device's number.
                    if (index >= 0)
                    {
                        _devices.RemoveAt(index);
                    }
                    _devices.Add(new KeyValuePair<T, IPeripheralDevice>(key, value));
                }
            }
        }

        public IEnumerable<IPeripheralDevice> Devices
        {
            get
            {
                IPeripheralDevice[] result;
                lock (_devices)
                {
                    // Pairs stored with a null device stay in the list but are left out here, so
                    // positions in this array count only real devices.
                    result = _devices.Where(d => d.Value != null).Select(d => d.Value).ToArray();
                }
                return result;
            }
        }
        

        public IEnumerable<KeyValuePair<T,IPeripheralDevice>> Devs 
        {
            get
            {
                KeyValuePair<T, IPeripheralDevice>[] result;
                lock (_devices)
                {
                    result = _devices.Where(d => d.Value != null).ToArray();
                }
                return result;

            }
        }

        public void Clear()
        {
            lock (_devices)
            {
                _devices.Clear();
            }
        }
    }
}
