/*
 * Wraps a sequence of model items, with one child per item from WrapperFactory, keyed by the
 * child's path. Items and Properties both expose the same dictionary, so the ChromatogramWrapper
 * indexer can search it the way it searches class nodes.
 */
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers
{
    public class EnumerableWrapper:WrapperBase
    {
        private readonly Dictionary<string, WrapperBase> _items = new Dictionary<string, WrapperBase>();

        public EnumerableWrapper(WrapperBase parent,string name, object owner)
            : base(parent,name, owner)
        {
        }

        protected override void Initialize(object owner)
        {
            IEnumerable<Item> items = owner as IEnumerable<Item>;
            // Any owner that is not a sequence of Item stops construction with an exception.
            if(items == null)throw new System.Exception("It is not IEnumerable<Item>");
            foreach (var item in items)
            {
                var itemWrapper = WrapperFactory.CreateWrapper(this, item);
                // Items that map to the same path, for example the same Id, keep only the first
                // one seen. Later ones are dropped without an error.
                if (!_items.ContainsKey(itemWrapper.Path)) _items.Add(itemWrapper.Path, itemWrapper);
            }
        }

        public IEnumerable<WrapperBase> Items
        {
            get { return _items.Values; }
        }

        public Dictionary<string, WrapperBase> Properties
        {
            get { return _items; }
        }
    }

    
}
