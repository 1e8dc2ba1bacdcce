/*
 * Base for tree nodes that build their children lazily and report changes to bound views through
 * INotifyCollectionChanged. Children come from the derived GetPresenters and stay in a cache until
 * ResetCache clears it; the next enumeration rebuilds it. Expanding a node resets the cache, hands
 * Scan to ThreadHelper.StartThread and raises a Reset so views enumerate again. Derived Scan
 * overrides report progress through ChangeCollectionNewItem and ChangeCollectionDeleteItem, which
 * queue the event on the GUI dispatcher, and they must end with base.Scan so that IsThreadWorking
 * turns false.
 */
using Welnovel.Converter.CommonTypes.Helpers;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Welnovel.Converter.CommonTypes.Visual
{
    public abstract class CollectionPresenter : Presenter, INotifyCollectionChanged, IEnumerable<Presenter>
    {
        private bool _isExpanded;
        /// <summary>
        /// Thread that runs Scan. Scan clears it when it finishes, so IsThreadWorking falls back to
        /// false.
        /// </summary>
        private Thread _thread;
        /// <summary>
        /// Children built from GetPresenters; null means not built yet or reset.
        /// </summary>
        private IList<Presenter> _cache;

        protected abstract IEnumerable<Presenter> GetPresenters();

        public bool IsThreadWorking
        {
            get
            {
                return _thread != null && _thread.IsAlive;
            }
        }

        protected CollectionPresenter()
        {
        }

        /// <summary>
        /// A call made while an earlier scan thread is still alive returns without starting another
        /// scan.
        /// </summary>
        protected void StartThread()
        {
            if (IsThreadWorking)
            {
                return;
            }

            _thread = ThreadHelper.StartThread(Scan, GetType().Name, true, ApartmentState.Unknown);
            // Views bound to IsThreadWorking are told of the change only after the new thread is
            // stored.
            ChangeProperty("IsThreadWorking");
        }

        /// <summary>
        /// _thread is cleared only when this runs on the scan thread itself, so a call from another
        /// thread leaves a running scan tracked.
        /// </summary>
        protected virtual void Scan()
        {
            if (_thread == Thread.CurrentThread)
            {
                _thread = null;
            }

            ChangeProperty("IsThreadWorking");
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                // The field is set before Expanded runs, so a derived GetPresenters that reads
                // IsExpanded sees the new state when the cache is rebuilt.
                _isExpanded = value;
                Expanded(value);
                ChangeProperty("IsExpanded");
            }
        }

        /// <summary>
        /// Rebuilds the children, then selects the child whose Name equals selectedName. A null
        /// name only refreshes. The default empty name selects a child only if one has an empty
        /// name.
        /// </summary>
        public void Update(string selectedName = "")
        {
            ResetCache();
            ChangeCollection(NotifyCollectionChangedAction.Reset);
            if (selectedName == null)
            {
                return;
            }

            // Enumerating this rebuilds the cache after the reset above, so the search sees fresh
            // children.
            Presenter presenter = this.FirstOrDefault(pr => pr.Name == selectedName);
            if (presenter == null)
            {
                return;
            }

            // IsSelected is set late-bound because only some presenter types have it. On a type
            // without it the binder throws, and the error is ignored unless a debugger is
            // attached.
            dynamic dynamicPres = presenter;
            try
            {
                dynamicPres.IsSelected = true;
            }
            catch (Exception exception)
            {
                if (Debugger.IsAttached)
                {
                    throw new Exception(exception.Message);
                }
            }
        }

        public void ResetCache()
        {
            _cache = null;
        }

        /// <summary>
        /// Collapsing does nothing. Expanding drops the cached children, starts a scan and tells
        /// views to enumerate again.
        /// </summary>
        public virtual void Expanded(bool value)
        {
            if (!value)
            {
                return;
            }

            ResetCache();
            StartThread();
            ChangeCollection(NotifyCollectionChangedAction.Reset);
        }

        /// <summary>
        /// Exceptions thrown by handlers are logged here and are not passed back to the caller.
        /// </summary>
        public void ChangeCollection(NotifyCollectionChangedAction action)
        {
            try
            {
                if (CollectionChanged != null)
                {
                    CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
            catch (Exception exception)
            {
                Logger.EventsLogger.Error(this, exception, "{82CCD9E3-D5D4-472C-96C9-8DEEDE70DEC6}");
            }
        }

        /// <summary>
        /// Raises the given args unchanged, on the calling thread, and does not catch exceptions
        /// thrown by handlers.
        /// </summary>
        public void ChangeCollection(NotifyCollectionChangedEventArgs args)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, args);
            }
        }

        /// <summary>
        /// Queued with BeginInvoke, so the scan thread does not wait for the view to handle the
        /// event.
        /// </summary>
        protected void ChangeCollectionNewItem(Presenter newItem)
        {
            GuiDispatcher.BeginInvoke(() =>
                                          {
                                              try
                                              {
                                                  var newItems = new List<Presenter> { newItem };
                                                  if (CollectionChanged != null)
                                                  {
                                                      CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems));
                                                  }
                                              }
                                              catch (Exception exception)
                                              {
                                                  Logger.EventsLogger.Error(this, exception, "{1F5C5374-CF05-49A3-B1C9-EDEC2C15B1D8}");
                                              }
                                          });
        }

        /// <summary>
        /// index goes straight into the Remove args, so it must be the item's position in the
        /// collection the view holds.
        /// </summary>
        protected void ChangeCollectionDeleteItem(Presenter item, int index)
        {
            GuiDispatcher.BeginInvoke(() =>
                                          {
                                              try
                                              {
                                                  if (CollectionChanged == null)
                                                  {
                                                      return;
                                                  }

                                                  CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new[] { item }, index));
                                              }
                                              catch (Exception exception)
                                              {
                                                  Logger.EventsLogger.Error(this, exception, "{1F5C5374-CF05-49A3-B1C9-EDEC2C15B1D8}");
                                              }
                                          });
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected IList<Presenter> Cache
        {
            get
            {
                // A null result from GetPresenters becomes an empty list, so nodes with no
                // children can still be enumerated. The sequence is read once into a list, so lazy
                // iterators and their filters run when the cache is built.
                return _cache ?? (_cache = new List<Presenter>(GetPresenters() ?? new Presenter[0]));
            }
        }

        /// <summary>
        /// Each enumeration reads Cache, which is built on first use after a reset.
        /// </summary>
        public IEnumerator<Presenter> GetEnumerator()
        {
            return Cache.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
