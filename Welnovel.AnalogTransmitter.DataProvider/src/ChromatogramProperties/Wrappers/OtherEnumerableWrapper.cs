/*
 * Wraps a sequence of plain values. Each element is passed to WrapperFactory as a key/value pair
 * named by its position, and the resulting children are kept in a list in sequence order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers
{
    public class OtherEnumerableWrapper<T>:WrapperBase
    {
        private readonly IList<WrapperBase> _items = new List<WrapperBase>(); 
        public OtherEnumerableWrapper(WrapperBase parent, string name, IEnumerable<T> enumerable)
            : base(parent, name, enumerable)
        {
        }

        protected override void Initialize(object owner)
        {
            var items = owner as IEnumerable<T>;
            // A null or mismatched owner leaves the node with no children instead of throwing.
            if(items == null)return;
            foreach (var item in items)
            {
                // The key comes from the count so far, so elements are named "item0", "item1" and
                // so on. The pair is the form WrapperFactory looks for when it builds item
                // wrappers.
                var itemWrapper = WrapperFactory.CreateWrapper(this, new KeyValuePair<string, T>("item" + _items.Count().ToString(), item));
                _items.Add(itemWrapper);
            }
        }

        public IEnumerable<WrapperBase> Items
        {
            get { return _items; }
        }
    }
}
