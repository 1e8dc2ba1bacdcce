/*
 * Gives access to a named collection of string values stored by a remote GlobalSync service,
 * through a duplex WcfClient that calls back into this object. Each Connected event subscribes to
 * the collection name and then raises ConnectedToService. The indexer reads and writes the service
 * directly, and change callbacks for this name come back through ChangeCollection and are raised
 * again as Changed.
 */
using System;
using System.Threading;
using Welnovel.Wcf;
using Welnovel.Globals.GlobalCollection.GlobalSyncReference;

namespace Welnovel.Globals.GlobalCollection
{
    public delegate void GlobalCollectionChangedEventHandler(GlobalCollection sender, GlobalCollectionChangedEventArgs e);

    public class GlobalCollection : IDisposable, IGlobalSyncCallback
    {
        string _name;
        WcfClient<IGlobalSync, IGlobalSyncCallback, GlobalCollection> _client;

        public GlobalCollection(string name)
        {
            // The caller blocks on this event until the pool thread has created, wired and opened
            // the client, so _client is set once the constructor returns.
            ManualResetEvent completed = new ManualResetEvent(false);
            completed.Reset();
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                _name = name;
                _client = new WcfClient<IGlobalSync, IGlobalSyncCallback, GlobalCollection>(this, "GlobalSync");
                _client.Connected += new EventHandler(Connected);
                _client.SyncOpen();
                _client.Open();
                completed.Set();
            });
            completed.WaitOne();
        }

        void Connected(object sender, EventArgs e)
        {
            _client.Service.SubscribeGlobalCollection(_name);
            if (ConnectedToService != null) ConnectedToService(this);
        }

        public void Dispose()
        {
            try
            {
                _client.Connected -= Connected;
                // Close runs only while connected; any failure during cleanup is swallowed.
                if (_client.IsConnected) _client.Close();
            }
            catch { }
        }

        public void ChangeCollection(string collectionName, string index, string newvalue)
        {
            // Callbacks for any other collection name are dropped.
            if (collectionName != _name) return;
            // Changed is raised on a pool thread, so this callback returns before the handlers
            // run.
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                RaiseChanged(index, newvalue);
            });
        }

        public bool IsActive
        {
            get { return _client.IsConnected; }
        }

        public string this[string index]
        {
            get
            {
                // Reads give null while disconnected, whereas the setter throws.
                if (!_client.IsConnected) return null;
                return _client.Service.GetValue(_name, index);
            }
            set
            {
                if (!_client.IsConnected) throw new Exception("GlobalSync not active.");
                _client.Service.SetValue(_name, index, value);
            }
        }

        public event GlobalCollectionChangedEventHandler Changed;

        protected virtual void RaiseChanged(string index, string value)
        {
            // An exception from a handler is swallowed here; later handlers in the invocation list
            // are skipped.
            try
            {
                if (Changed != null) Changed(this, new GlobalCollectionChangedEventArgs(index, value));
            }
            catch { }
        }

        public event Action<GlobalCollection> ConnectedToService;
    }
}
