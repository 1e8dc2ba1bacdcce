/*
 * Holds the devices found by the last search as an observable collection, created and filled on
 * first access to Instance.
 */
using System.Collections.ObjectModel;
using System.Net;

namespace Welnovel.MoxaManagement
{
    public class MoxaManager : ObservableCollection<Moxa>
    {
        private static MoxaManager _instance;

        private MoxaManager()
        {
            Refresh();
        }

        public static MoxaManager Instance
        {
            get { return _instance ?? (_instance = new MoxaManager()); }
        }

        /// <summary>
        /// Disposes each device to detach its handle before clearing, then adds a new Moxa per
        /// search result.
        /// </summary>
        public void Refresh()
        {
            foreach (var moxa in this)
                moxa.Dispose();
            Clear();
            MoxaProcessor.Search(MoxaFinded);
        }

        /// <summary>
        /// Returns a separately attached Moxa that is not added to the collection, or null.
        /// </summary>
        public Moxa FindMoxa(IPAddress address)
        {
            return MoxaProcessor.Search(address);
        }

        private void MoxaFinded(DsInfo info)
        {
            Add(new Moxa(info));
        }
    }
}
