/*
 * Parses a dotted property path into one segment per dot. Each segment can start from a named
 * context (text before ':'), name a property, carry a bracketed index and save its result under a
 * name (text after '='). Parse yields segments lazily as the caller enumerates.
 */
using System;
using System.Collections.Generic;

namespace Export2Excel
{
    internal struct PropertyExpression
    {
        public string Name { get; private set; }
        public object Index { get; private set; }

        public bool IsCollection
        {
            get
            {
                return this.Index == (Object)String.Empty;
            }
        }

        public String Context1 { get; private set; }
        public String Context2 { get; private set; }

        /// <summary>
        /// Splits at the first separator only. With no separator, the whole string goes to the
        /// second item when swap is set, otherwise to the first.
        /// </summary>
        private static Tuple<String, String> Split2(String str, Char separator, Boolean swap)
        {
            var res = str.Split(new[] { separator }, 2);

            if (res.Length != 2)
                return Tuple.Create(swap ? null : str, swap ? str : null);

            return Tuple.Create(res[0], res[1]);
        }

        public static IEnumerable<PropertyExpression> Parse(String expression)
        {
            // For example, "s:Peaks[2]=p" gives Context1 "s", Name "Peaks", Index 2 and Context2
            // "p".
            foreach (var str in expression.Split('.'))
            {
                var item = new PropertyExpression();
                var p = Split2(str, ':', true);
                item.Context1 = p.Item1;
                p = Split2(p.Item2, '=', false);
                item.Context2 = p.Item2;
                var prop = p.Item1;
                var startIndex = prop.IndexOf('[');
                var endIndex = prop.IndexOf(']');

                if ((startIndex < 0) || (endIndex < 0))
                {
                    item.Name = prop;
                    item.Index = null;
                }
                else
                {
                    var index = prop.Substring(startIndex + 1, endIndex - startIndex - 1);
                    Int32 iIndex;
                    item.Name = prop.Remove(startIndex);
                    // A numeric index becomes an Int32; anything else stays a string key.
                    item.Index = Int32.TryParse(index, out iIndex) ? (Object)iIndex : index;
                }

                yield return item;
            }
        }
    }
}
