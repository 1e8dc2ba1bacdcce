/*
 * Holds the index and new value of one change; the internal constructor keeps creation inside this
 * assembly.
 */
using System;

namespace Welnovel.Globals.GlobalCollection
{
    public class GlobalCollectionChangedEventArgs
    {
        internal GlobalCollectionChangedEventArgs(string index, string value)
        {
            Index = index;
            Value = value;
        }

        public string Index { get; private set; }
        public string Value { get; private set; }
    }
}
