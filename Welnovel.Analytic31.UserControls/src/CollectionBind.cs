/*
 * Watches observable collections through the weak collection-changed manager and turns each change
 * into overridable hooks plus a CollectionChanged event. ChromatogramsBind combines this with
 * ChromatogramPackageBind: whenever the package changes or Bind runs, it moves the watcher to the
 * new package's Chromatograms collection, keeping only a weak reference to it. Subclasses of
 * CollectionBind fill in ProcessCollection for the initial contents and ProcessCollectionChanged
 * for each change.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses.UI;
using Binding = System.Windows.Data.Binding;

namespace Welnovel.Analytic31.UserControls
{
    public class CollectionBind : IWeakEventListener
    {
		public void Bind(INotifyCollectionChanged collection)
		{
            if (collection != null)
			{
                // Removing first keeps a second Bind on the same collection from doubling the
                // notifications; ProcessCollection still runs once per call for the current
                // contents.
                CollectionChangedEventManager.RemoveListener(collection, this);
                CollectionChangedEventManager.AddListener(collection, this);
				ProcessCollection(collection);
			}
		}

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof (CollectionChangedEventManager))
            {
                // Subclass processing runs before CollectionChanged is raised.
                ProcessCollectionChanged(sender, e);
                OnCollectionChanged(sender, e);
                return true;
            }
            // Events from any other manager go to ProcessWeakEvent, which by default reports them
            // as handled.
            return ProcessWeakEvent(managerType, sender, e);
        }
        public virtual bool ProcessWeakEvent(Type managerType, object sender, EventArgs e)
        {
            return true;
        }
        protected virtual void ProcessCollection(INotifyCollectionChanged collection)
		{}
		protected virtual void ProcessCollectionChanged(object sender, EventArgs e)
		{}

        public delegate void CollectionChangedDelegate(object sender, EventArgs e);
        public event CollectionChangedDelegate CollectionChanged;
        protected void OnCollectionChanged(object sender, EventArgs e)
        {
            InformCollectionChanged(sender, e);
            var handler = CollectionChanged;
            if (handler != null)
                GuiUtils.InvokeInGui(()=>handler(this, e) );
        }
        protected virtual void InformCollectionChanged(object sender, EventArgs e)
        { }
    }

    public class ChromatogramsBind : ChromatogramPackageBind
	{
        private readonly CollectionBind _collectionBind = new CollectionBind();
        /// <summary>
        /// Weak, so remembering the last collection does not keep an old package's list alive.
        /// </summary>
        private WeakReference _chromatograms;
        public ChromatogramsBind() : base(false)
        {
            // Each package change raised through Changed moves the collection watcher, in addition
            // to the move done by Bind.
            Changed += ChromatogramsBind_Changed;
        }

        public override void Bind(object source)
        {
            base.Bind(source);
            SubscribeToChromatograms();
        }

        void ChromatogramsBind_Changed(object arg1, string arg2)
        {
            SubscribeToChromatograms();
        }
        private void SubscribeToChromatograms()
        {
            var package = ChromatogramPackage;
            // For a null package the old collection stays watched, because CollectionBind ignores
            // null; another package's collection replaces the one watched before.
            var chromatograms = package == null ? null : package.Chromatograms;
            var previous = _chromatograms == null ? null : _chromatograms.Target as INotifyCollectionChanged;
            if (chromatograms != null && previous != null)
                CollectionChangedEventManager.RemoveListener(previous, _collectionBind);
            if (chromatograms != null)
                _chromatograms = new WeakReference(chromatograms);
            _collectionBind.Bind(chromatograms);
        }
        public CollectionBind ChromatogramsCollectionBind
        {
            get { return _collectionBind; }
        }
    }
}
