using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// ObservableCollection поддерживающий связанный список для паралельного использования в другом месте
    /// </summary>
    /// <typeparam name="T">Тип хранимых объектов</typeparam>
    public class ObservableCollectionEx<T>: ObservableCollection<T>
    {
        #region Поля

        /// <summary>
        /// This is the list passed to the constructor. Every change made through this collection is
        /// repeated on it, at the same index.
        /// </summary>
        private readonly List<T> _list;

        #endregion // Поля

        #region Конструктор

        /// <summary>
        /// Создаёт коллекцию с обратной связью со спиком
        /// </summary>
        /// <param name="list">Список, в котором будут синхронизироваться значения с данной коллекцией</param>
        public ObservableCollectionEx(List<T> list)
            : base(list)
        {
            // The base constructor works on its own copy of the items, so this reference is kept
            // to mirror later changes back. Both sequences start out equal. Any change made
            // directly on the list, not through this collection, breaks the index alignment the
            // overrides rely on.
            _list = list;
        }

        #endregion // Конструктор

        #region Методы переопределения

        protected override void ClearItems()
        {
            // The base call runs first, so CollectionChanged handlers fire while the mirror list
            // still holds the old items. The same order applies in every override below.
            base.ClearItems();
            _list.Clear();
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _list.Insert(index, item);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            // The item is read before the base move, because afterwards oldIndex may hold a
            // different element.
            var item = this[oldIndex];
            base.MoveItem(oldIndex, newIndex);
            // Removing and then inserting reproduces the base move. newIndex refers to the
            // position after removal, for example moving index 0 to 2 in [a,b,c] gives [b,c,a] in
            // both.
            _list.RemoveAt(oldIndex);
            _list.Insert(newIndex, item);
        }

        protected override void RemoveItem(int index)
        {
            // This relies on the mirror list having the same order as the collection, so the same
            // index removes the same item.
            base.RemoveItem(index);
            _list.RemoveAt(index);
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            _list[index] = item;
        }

        #endregion // Методы переопределения
    }
}
