/*
 * Named line-index rows with a volume sum, gathered in a list type that adds nothing to List.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class GasLineIndexGroup
    {
        public double LineIndex { get; set; }
        public double VolumeSum { get; set; }
        public string Name { get; set; }
    }

    public class GasLineIndexGroups : List<GasLineIndexGroup>
    {
    }
}
