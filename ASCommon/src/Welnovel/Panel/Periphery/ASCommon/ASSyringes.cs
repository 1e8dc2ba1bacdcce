/*
 * Observable list of syringes with a lookup by Guid that returns the first match, or null.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Welnovel.Panel.Periphery.ASCommon
{
  public class ASSyringes : ObservableCollection<ASSyringe>
  {
    public ASSyringe this[string guid] => this.FirstOrDefault(a => a.Guid == guid);

  }
}
