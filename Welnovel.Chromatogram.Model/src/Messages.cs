/*
 * Thread-safe message list that also serves as an ILog. Error, Warn and Info wrap their text in a
 * Message stamped with the current Source and add it to the list. Every insert, replace, remove or
 * clear raises PropertyChanged.
 */
namespace Welnovel.Chromatogram.Model
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Welnovel.Chromatogram.Model.Helpers;

    /// <summary>Коллекция сообщений</summary>
    public class Messages : SynchronizedCollection<Message>, ILog, INotifyPropertyChanged
    {
        /// <summary>
        /// SynchronizedCollection calls these overrides while it holds its lock, so PropertyChanged
        /// handlers run under that lock.
        /// </summary>
        protected override void ClearItems() { base.ClearItems(); PropertyChanged.Raise(this); }

        protected override void InsertItem(int index, Message item) { base.InsertItem(index, item); PropertyChanged.Raise(this); }

        protected override void RemoveItem(int index) { base.RemoveItem(index); PropertyChanged.Raise(this); }

        protected override void SetItem(int index, Message item) { base.SetItem(index, item); PropertyChanged.Raise(this); }

        /// <summary>Источник добавляемых в коллекцию сообщений</summary>
        public string Source { get; set; }

        /// <summary>
        /// Source is read when a message is added, so changing it later does not alter messages
        /// already stored.
        /// </summary>
        protected void AddItem(MessageType type, string description, System.Action action) { Add(new Message(type, description, Source, action)); }

        public void Error(string description, System.Action action = null) { AddItem(MessageType.Error, description, action); }

        public void Warn(string description, System.Action action = null) { AddItem(MessageType.Warn, description, action); }

        public void Info(string description, System.Action action = null) { AddItem(MessageType.Info, description, action); }

        // Implementation of INotifyPropertyChanged

        /// <see cref="INotifyPropertyChanged.PropertyChanged" />
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
