/*
 * Pairs one ParamCategory with its parameters, forming one submenu entry of the selector's
 * parameter menu.
 */
using System.Collections.Generic;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.VacuumTest
{
    public class ParamCategoryGroup
    {
        public ParamCategory Category { get; set; }

        public List<Param> Params { get; set; }
    }
}
