/*
 * Pairs a channel name with a mutable list of strings in ProtoPeaks; only the constructor sets the
 * name.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.CalculationMiddle
{
    class ProtoChannel
    {
        public ProtoChannel(string name)
        {
            Name = name;
            ProtoPeaks = new List<string>();
        }
        public string Name { get; private set; }
        public List<string> ProtoPeaks { get; private set; }
    }
}
