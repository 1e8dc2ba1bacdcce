/*
 * Holds the current vial identifier and a per-vial number map. The map instance never changes, so
 * callers update its entries directly.
 */
using System.Collections.Generic;

namespace Welnovel.Panel.TaskManager
{
    internal class VialNumbersInfo
    {
        readonly Dictionary<string, int> _vialSampleNumbers = new Dictionary<string, int>();
        public string CurrentVialNumber { get; set; }
        public Dictionary<string, int> VialSampleNumbers { get { return _vialSampleNumbers; } }
    }
}
