/*
 * Lets a caller follow a chromatogram's channel collection and chosen properties of its channels
 * or of objects reached from them. Bind splits the requested names into object paths and short
 * names, then binds the channel collection through the base class. The processing overrides
 * subscribe each channel of a collection they receive, and each newly added channel, to
 * PropertyChanged, either on the channel itself or on the object found at each stored path.
 * Notifications named Channels or carrying a stored short name are raised through PropChanged with
 * the sender and property name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Collections.Specialized;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls
{
    /// <summary>
    /// Упрощает отслеживание изменений в коллекции, каналах и пиках хроматограммы.
    /// </summary>
    public class ChannelsBind : CollectionBind
    {
        /// <summary>
        /// Last segments of the requested names. A change is forwarded when its name is in this
        /// list, whichever subscribed object raised it.
        /// </summary>
        private List<string> _shortNames;

        /// <summary>
        /// Distinct paths whose target objects get subscribed. An empty string stands for the item
        /// itself.
        /// </summary>
        private List<string> _objectPathsToSubscribe;

        /// <summary>
        ///  Привязка экземпляра хроматограммы к текущему объекту
        /// </summary>
        public void Bind(Chromatogram.Model.Chromatogram chromatogram, params string[] propNames)
        {
            // A null chromatogram returns before Process, so earlier lists and bindings stay as
            // they were.
            if (chromatogram == null)
                return;

            // Runs before the base binding so the lists exist when any item subscription started
            // from it reads them.
            Process(propNames);
            base.Bind(chromatogram.Channels);
        }

        private void AddToCollection(List<string> collection, string value)
        {
            if (collection.Contains(value))
                return;

            collection.Add(value);
        }

        private void Process(string[] propsNames)
        {
            _objectPathsToSubscribe = new List<string>();
            _shortNames = new List<string>();

            foreach (string name in propsNames)
            {
                // Splits at the last dot, so "A.B.C" gives path "A.B" and short name "C", and "C"
                // alone gives the empty path and "C". AddToCollection drops repeats.
                int index = name.LastIndexOf('.');
                if (index < 0)
                {
                    AddToCollection(_objectPathsToSubscribe, string.Empty);
                    AddToCollection(_shortNames, name);

                    continue;
                }

                AddToCollection(_objectPathsToSubscribe, name.Substring(0, index));
                AddToCollection(_shortNames, name.Substring(index + 1, name.Length - index - 1));
            }
        }

        protected override void ProcessCollection(INotifyCollectionChanged collection)
        {
            IEnumerable enumerable = collection as IEnumerable;
            if (enumerable == null)
                return;

            foreach (var i in enumerable)
                SubscribeToAllObjects(i);
        }

        protected override void ProcessCollectionChanged(object sender, EventArgs e)
        {
            var args = e as NotifyCollectionChangedEventArgs;
            if (args == null || args.NewItems == null)
                return;

            foreach (var i in args.NewItems)
                SubscribeToAllObjects(i);
        }

        private void SubscribeToAllObjects(object obj)
        {
            foreach (var i in _objectPathsToSubscribe)
            {
                // The empty path subscribes the item itself. Any other path is resolved through
                // Common.GetValue, and a result that is not INotifyPropertyChanged is skipped by
                // Subscribe.
                if (string.IsNullOrEmpty(i))
                {
                    Subscribe(obj as INotifyPropertyChanged);
                    continue;
                }

                Subscribe(CommonClasses.Common.GetValue(obj, i) as INotifyPropertyChanged);
            }
        }

        private void Subscribe(INotifyPropertyChanged sender)
        {
            if (sender == null)
                return;

            // Removing before adding keeps one listener per object when an item is subscribed
            // again. The empty property name listens to every property change.
            PropertyChangedEventManager.RemoveListener(sender, this, string.Empty);
            PropertyChangedEventManager.AddListener(sender, this, string.Empty);
        }

        public override bool ProcessWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var args = e as PropertyChangedEventArgs;
            // Returns false for arguments that are not property-change arguments. Any
            // PropertyChangedEventArgs reports true, whether or not it is forwarded.
            if (args == null)
                return false;

            string propName = args.PropertyName;
            if (managerType == typeof(PropertyChangedEventManager))
            {
                if (propName == "Channels" || _shortNames.Contains(propName))
                {
                    CallChanged(sender, propName);
                }
            }

            return true;
        }

        public event Action<object, string> PropChanged;

        protected void CallChanged(object sender, string propertyName)
        {
            // The delegate is copied first so that a handler removed between the check and the
            // call cannot cause a call through null.
            Action<object, string> handler = PropChanged;

            if (handler != null)
                handler(sender, propertyName);
        }
    }
}
