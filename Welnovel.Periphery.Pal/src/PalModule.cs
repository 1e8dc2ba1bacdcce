/*
 * A device module: Type classifies it, Reference links it to a job's sampleRack value, and
 * Parameters holds its settings.
 */
using System.Collections.Generic;

namespace Welnovel.Periphery.Pal
{
    public class PalModule
    {
        public string xNS { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public string Reference { get; set; }

        public List<PalModuleParam> Parameters = new List<PalModuleParam>();
    }
}
