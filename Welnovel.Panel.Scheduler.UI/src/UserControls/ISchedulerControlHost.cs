/*
 * A host that is handed the current set of commands through UpdateCommands.
 */
using System.Collections.Generic;

namespace Welnovel.Panel.Scheduler.UI.UserControls
  {
  public interface ISchedulerControlHost
    {
    void UpdateCommands(IEnumerable<object> commands);
    }
  }
