/*
 * Keeps an ordered list of presenters that starts with the shared drives node, and raises a Reset
 * after every change so bound views redraw the whole list. Callers append with AddItem and cut
 * back with RemoveFrom.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Welnovel.Converter.CommonTypes.Visual
{
    public class PathPresenter : IEnumerable<Presenter>, System.Collections.IEnumerable, INotifyCollectionChanged
    {
        private DrivesPresenter _drivesPresenter;
        protected DrivesPresenter DrivesPresenter
        {
            get
            {
                return _drivesPresenter ?? (_drivesPresenter = Welnovel.Converter.CommonTypes.Visual.DrivesPresenter.Instance);
            }
        }

        private readonly Collection<Presenter> _foldersPresenters = new Collection<Presenter>();

        public PathPresenter()
        {
            _foldersPresenters.Add(this.DrivesPresenter);
        }

        public IEnumerator<Presenter> GetEnumerator()
        {
            return _foldersPresenters.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void InvokeCollectionChanged()
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Keeps every entry up to and including presenter and drops the rest. For [Drives, C:,
        /// Users, Docs], RemoveFrom(C:) leaves [Drives, C:]. A presenter not in the list changes
        /// nothing and raises no event.
        /// </summary>
        public void RemoveFrom(Presenter presenter)
        {
            int index = _foldersPresenters.IndexOf(presenter);
            if (index >= 0)
            {
                while (_foldersPresenters.Count > index + 1)
                {
                    _foldersPresenters.RemoveAt(_foldersPresenters.Count - 1);
                }

                InvokeCollectionChanged();
            }
        }

        public void AddItem(Presenter presenter)
        {
            _foldersPresenters.Add(presenter);
            InvokeCollectionChanged();
        }

        /// <summary>
        /// Removes the drives node too. Only the constructor adds it, so a cleared list stays empty
        /// until items are added.
        /// </summary>
        public void Clear()
        {
            _foldersPresenters.Clear();
            InvokeCollectionChanged();
        }
    }
}
