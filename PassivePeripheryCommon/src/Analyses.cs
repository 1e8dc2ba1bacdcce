using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace PassivePeripheryCommon
{
    /// <summary>
    /// Коллекция методик
    /// </summary>
    [Serializable]
    public sealed class Analyses : ObservableCollection<Analysis>
    {
        /// <summary>
        /// Создаёт экземпляр класса
        /// </summary>
        public Analyses()
        {
            // Renumbering runs on every add, remove, move or replace, so Number always equals
            // position plus one.
            CollectionChanged += SelfCollectionChanged;
        }

        private void SelfCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Numbers are 1-based: after removing the second of three items, the rest become 1 and
            // 2.
            for (var i = 0; i < Count; i++)
                this[i].Number = i + 1;
        }

        /// <summary>
        /// Добавляет новую методику
        /// На основе последней, если коллекция методик не пуста
        /// </summary>
        public Analysis AddNew()
        {
            // The new item is a copy of the last one made by an XML round trip; fields marked
            // XmlIgnore are not copied, and Number is reassigned by the collection handler.
            var result = Count == 0 ? new Analysis() : this[Count - 1].ToXmlString().FromXmlString<Analysis>();
            Add(result);
            return result;
        }        
    }
}
