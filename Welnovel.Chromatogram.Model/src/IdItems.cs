/*
 * Observable collection that is looked up and updated by Id. Both indexers scan linearly and
 * return the first element whose Id matches, or default(T). AddOrSet replaces the first element
 * with an equal Id, or appends the item.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    [Serializable]
    [DataContract]
    public abstract class IdItems<T> : Items<T>
    {
        public T this[string id]
        {
            get
            {
                for (var i = 0; i < Count; i++)
                {
                    // Elements that do not implement IIdItem are skipped.
                    var item = this[i] as IIdItem;
                    if (item != null && item.Id == id) return this[i];
                }
                return default(T);
            }
        }

        public T this[IIdItem idItem] { get { return idItem == null ? default(T) : this[idItem.Id]; } }

        /// <summary>Добавляет элемент в коллекцию согласно идентификатору</summary>
        public void AddOrSet(T item)
        {
            // A null item is ignored rather than added.
            if (Equals(item, null)) return;
            var idItem = item as IIdItem;
            for (var i = 0; i < Count; i++)
                if ((this[i] as IIdItem).EqualIds(idItem))
                {
                    this[i] = item;
                    return;
                }
            Add(item);
        }
    }
}
