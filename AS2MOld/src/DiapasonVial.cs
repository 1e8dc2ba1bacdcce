/*
 * A vial range yielding every number from StartVial to EndVial inclusive.
 */
using System;
using System.Collections.Generic;

namespace AS2MOld
{
    [Serializable]
    public class DiapasonVial : VialItem
    {
        public Int32 StartVial { get; set; }
        public Int32 EndVial { get; set; }

        public override IEnumerable<Int32> Vials
        {
            get
            {
                // Counts down when the start is larger: 5-3 yields 5, 4, 3, while 3-5 yields 3, 4,
                // 5 and 4-4 yields 4.
                bool flow = StartVial > EndVial;

                for (Int32 v = StartVial; flow ? v >= EndVial : v <= EndVial; v += flow ? - 1 : 1)
                {
                    yield return v;
                }
            }
        }

        protected override String ToString()
        {
            return String.Format("{0}-{1}", StartVial, EndVial);
        }
    }
}
