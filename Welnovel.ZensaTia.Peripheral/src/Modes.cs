/*
 * Collection of sampler modes whose string indexer returns the first mode with that Id, or null.
 */
using System.Linq;
using System.Collections.ObjectModel;
using Welnovel.Panel.MelsaNia.Model;

namespace ZensaTia.Peripheral
{
    public class Modes : ObservableCollection<SamplerMode> 
    {
        public SamplerMode this[string id]
        {
            get { return this.FirstOrDefault(m => m.Id == id); }
        }
    }

}
