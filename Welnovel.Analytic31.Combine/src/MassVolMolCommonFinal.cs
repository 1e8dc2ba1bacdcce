using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Holds one flattened output row: name, group, time, a uniqueness flag and a list of display
    /// strings.
    /// </summary>
    public class MassVolMolCommonFinal
    {
        public string Name { get; set; }

        public string Group { get; set; }

        public string Time { get; set; }

        public bool IsUnique { get; set; }

        public List<string> Data { get; set; }
    }
}
