/*
 * Groups a name with three string lists. The lists start null, so they must be assigned before
 * items are added.
 */
using System.Collections.Generic;

namespace Browser
{
    public class Computer
    {
        public string Name { get; set; }
        public List<string> Projects { get; set; }
        public List<string> Instruments { get; set; }
        public List<string> Sequences { get; set; }
    }
}
