/*
 * Pairs a parameter category with its parameters for one parameter-menu entry.
 */
using System.Collections.Generic;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.ServiceOperations.UserControls
{
    public class ParamCategoryGroup
    {
        public ParamCategory Category { get; set; }
        public List<Param> Params { get; set; }
    }
}
