/*
 * Base for vial entries; Vials expands an entry into vial numbers.
 */
using System;
using System.Collections.Generic;

namespace AS2MOld
{
    [Serializable]
    public abstract class VialItem
    {
        public abstract IEnumerable<Int32> Vials { get; }
        
        protected abstract String ToString();
    }
}
