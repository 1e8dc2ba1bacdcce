/*
 * Holds a name with a fixed list of values and works out once, at construction, whether every
 * value equals the first one.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Welnovel.Msd.Tuner.Pages
{
    internal class Compare
    {
        public string Name { get; private set; }
        public ReadOnlyCollection<object> Items { get; private set; }
        public bool AreItemsEqual { get; private set; }

        public Compare(string name, params object[] items)
        {
            Name = name;
            Items = new ReadOnlyCollection<object>(items);
            // Zero or one item counts as equal, and object.Equals compares boxed values, so (1, 1)
            // gives true and (1, 1, 2) gives false.
            AreItemsEqual = items.Length <= 1 || items.Skip(1).All(item => object.Equals(item, Items[0]));
        }
    }
}
