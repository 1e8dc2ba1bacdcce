/*
 * Mulder owns an observable collection of Scully items, created empty and never replaced; every
 * Scully gets the fixed name "Scully".
 */
using System.Collections.ObjectModel;

namespace Welnovel.Analytic31.ViewModel
{
    public class Mulder
    {
        public Mulder()
        {
            Items = new ObservableCollection<Scully>();
        }

        public ObservableCollection<Scully> Items { get; private set; }
    }

    public class Scully
    {
        public Scully()
        {
            Name = "Scully";
        }

        public string Name { get; private set; }
    }
}
