/*
 * Keeps an ordered list of AddressSpace items that callers append with Add and walk with foreach.
 * Update calls Update on each stored item in the order they were added.
 */
using System.Collections.Generic;

namespace Welnovel.VirtualChromatograph.Welratra.Common
{
    public class AddressSpaces : System.Collections.Generic.IEnumerable<AddressSpace>
    {
        private readonly List<AddressSpace> _items = new List<AddressSpace>();
        public System.Collections.Generic.IEnumerator<AddressSpace> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns the same instance it stores, so a caller can create, register and keep the item
        /// in one expression.
        /// </summary>
        public AddressSpace Add(AddressSpace item)
        {
            _items.Add(item);
            return item;
        }

        public void Update()
        {
            // The loop runs over a ToArray snapshot, so an item's Update may add to this
            // collection without breaking the enumeration. Items added during a pass are first
            // updated on the next call.
            foreach (var items in _items.ToArray())
            {
                items.Update();
            }
        }
    }
}
