/*
 * Keeps one observable list of discovered devices: the first Instance access runs a search, and
 * Refresh clears the list and adds each Usr as UsrProcessor reports it from its receive callbacks.
 */
using System.Collections.ObjectModel;

namespace Welnovel.UsrManagement
{
    public class UsrManager : ObservableCollection<Usr>
    {
        private UsrManager()
        {
            Refresh();
        }

        private static UsrManager _instance;
        public static UsrManager Instance
        {
            get { return _instance ?? (_instance = new UsrManager()); }
        }

        public void Refresh()
        {
            Clear();
            UsrProcessor.Search(UsrFinded);
        }

        void UsrFinded(Usr usr)
        {
            Add(usr);
        }
    }
}
