// Stand-in for the GlobalSync service of the globals server (see Program.cs): named key/value
// collections shared by every connected client; a change is sent to each subscriber of its collection.
using System.Collections.Generic;
using System.ServiceModel;

namespace Welnovel.Globals.Service
{
    [ServiceContract(CallbackContract = typeof(IGlobalSyncCallback))]
    public interface IGlobalSync
    {
        [OperationContract]
        void SubscribeGlobalCollection(string collectionName);

        [OperationContract]
        string GetValue(string collectionName, string index);

        [OperationContract]
        void SetValue(string collectionName, string index, string value);

        /// <summary>
        /// Changes are sent one way, so a slow or dead client holds up nobody; the reply the client's
        /// contract still sends back for each arrives here and is dropped.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IGlobalSync/ChangeCollectionResponse")]
        void ChangeCollectionResponse();
    }

    public interface IGlobalSyncCallback
    {
        [OperationContract(IsOneWay = true)]
        void ChangeCollection(string collectionName, string index, string newvalue);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class GlobalSync : IGlobalSync
    {
        public void ChangeCollectionResponse()
        {
        }

        private readonly Dictionary<string, Dictionary<string, string>> _collections = new Dictionary<string, Dictionary<string, string>>();
        private readonly Dictionary<string, List<IGlobalSyncCallback>> _subscribers = new Dictionary<string, List<IGlobalSyncCallback>>();

        public void SubscribeGlobalCollection(string collectionName)
        {
            var callback = OperationContext.Current.GetCallbackChannel<IGlobalSyncCallback>();
            lock (_subscribers)
            {
                List<IGlobalSyncCallback> subscribers;
                if (!_subscribers.TryGetValue(collectionName, out subscribers))
                    _subscribers[collectionName] = subscribers = new List<IGlobalSyncCallback>();
                if (!subscribers.Contains(callback)) subscribers.Add(callback);
            }
        }

        public string GetValue(string collectionName, string index)
        {
            lock (_collections)
            {
                Dictionary<string, string> collection;
                string value;
                return _collections.TryGetValue(collectionName, out collection) && collection.TryGetValue(index, out value) ? value : null;
            }
        }

        public void SetValue(string collectionName, string index, string value)
        {
            lock (_collections)
            {
                Dictionary<string, string> collection;
                if (!_collections.TryGetValue(collectionName, out collection))
                    _collections[collectionName] = collection = new Dictionary<string, string>();
                collection[index] = value;
            }
            IGlobalSyncCallback[] subscribers;
            lock (_subscribers)
            {
                List<IGlobalSyncCallback> list;
                if (!_subscribers.TryGetValue(collectionName, out list)) return;
                subscribers = list.ToArray();
            }
            foreach (var subscriber in subscribers)
            {
                try
                {
                    subscriber.ChangeCollection(collectionName, index, value);
                }
                catch
                {
                    // A client that has gone is dropped.
                    lock (_subscribers) _subscribers[collectionName].Remove(subscriber);
                }
            }
        }
    }
}
