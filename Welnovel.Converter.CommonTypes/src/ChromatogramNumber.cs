/*
 * Version-like chromatogram number ordered part by part on dot-separated integers, with the
 * shorter number padded with zeros. For example, "1.2" is less than "1.10" because 2 < 10, and
 * "1.2" equals "1.2.0".
 */
using System;
using System.Linq;

namespace Welnovel.Converter.CommonTypes
{
    public class ChromatogramNumber : IComparable
    {
        class Pair
        {
            public int This { get; set; }
            public int Foreign { get; set; }
        }
        public string Value { get; set; }

        public int CompareTo(object obj)
        {
            var foreNum = obj as ChromatogramNumber;
            // Null, or any other type, throws instead of ordering.
            if (foreNum == null)
            {
                throw new Exception("The object is not a ChromatogramNumber...");
            }
            var thisSl = Value.Split(Convert.ToChar(".")).ToList();
            var foreSl = foreNum.Value.Split(Convert.ToChar(".")).ToList();
            while (thisSl.Count<foreSl.Count)
            {
                thisSl.Add("0");
            }
            while (foreSl.Count < thisSl.Count)
            {
                foreSl.Add("0");
            }
            // A part of the other number that does not parse counts as 0. Parts of this number go
            // through Convert.ToInt32, which throws on non-numeric text.
            var res = thisSl.Select((t, i) => { int fore; int.TryParse(foreSl[i], out fore); return new Pair { Foreign = fore, This = Convert.ToInt32(t) }; }).ToList();
            foreach (var val in res)
            {
                if (val.Foreign > val.This) return -1;
                if (val.Foreign < val.This) return 1;
            }
            return 0;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
