/*
 * Base for elements made of an ordered list of child elements created by the subclass's
 * GetNewElement. The indexer grows the list on demand, which lets XML and native loading fill
 * children by position, reusing existing items before creating new ones. Saving walks the items in
 * order after the element's own data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Xml.Linq;

namespace Welnovel.Converter.CommonTypes
{
	public abstract class CollectionElementBase : NativeElementBase, IEnumerable<ElementBase>
	{
        ObservableCollection<ElementBase> _items;
        protected ObservableCollection<ElementBase> Items
        {
            get { return _items ?? (_items = new ObservableCollection<ElementBase>()); }
        }

        protected abstract ElementBase GetNewElement();
		
        public ElementBase AddItem()
		{
            var element = GetNewElement();
            element.Parent = this;
			Items.Add(element);
			return element;
		}

		public int Count
		{
			get { return Items.Count(); }
		}

        /// <summary>
        /// Reading past the end appends new items until the index exists. For example, reading [4]
        /// on 2 items adds 3. The lock keeps concurrent readers from adding duplicates.
        /// </summary>
        public ElementBase this[int index]
		{
			get
			{
                lock (this)
                {
                    while (Count <= index)
                    {
                        AddItem();

                    }

                    return Items[index];
                }
            }
		}

        public override XElement ToXml(XElement parent)
	    {
            XElement xmlNode = base.ToXml(parent);
	        foreach (var item in Items)
	        {
	            item.ToXml(xmlNode);
	        }
            return xmlNode;
	    }

        public override void FromXml(XElement element)
        {
            base.FromXml(element);

            int i = 0;
            foreach (XElement node in element.Elements())
            {
                this[i].FromXml(node);
                i++;
            }
            // Items beyond the number of XML child elements are removed. With 5 items and 3
            // children, items 4 and 3 are dropped.
            for (var k = Items.Count - 1; k >= i; k--)
            {
                Items.RemoveAt(k);
            }
        }

        /// <summary>
        /// Each child receives this element's native result as its parent result. Items must be
        /// NativeElementBase, or the cast throws.
        /// </summary>
        public override object ToNative(object target, object parentResult)
        {
            var result = SelfToNative(target, parentResult);
            foreach (var item in Items)
            {
                ((NativeElementBase)item).ToNative(target, result);
            }
            return result;
        }

        /// <summary>
        /// Fills the i-th child from the i-th source returned by GetSources. It returns the
        /// incoming parentResult rather than this element's own result.
        /// </summary>
        public override object FromNative(object source, object parentResult)
        {
            lock (this)
            {
            
            var myResult = SelfFromNative(source, parentResult);
            int i = 0;
            foreach (var item in GetSources(source, myResult))
            {
				((NativeElementBase)this[i]).FromNative(source, item);
				i++;
            }
            return parentResult;
            }
        }

        public abstract IEnumerable<object> GetSources(object source, object parentResult);


        public IEnumerator<ElementBase> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
	}
}
