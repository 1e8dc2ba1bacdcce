/*
 * Describes an inclusive range of vial numbers, enumerated in order from StartVial towards
 * EndVial.
 */
using System;
using System.Collections.Generic;

namespace LiquidAutosampler
{
    [Serializable]
    public class DiapasonVial : VialItem
    {
        public int StartVial { get; set; }
        public int EndVial { get; set; }

        public override IEnumerable<int> Vials
        {
            get
            {
                // When the start is greater, the range is walked downward, so 5-3 yields 5, 4, 3.
                // Equal ends yield a single vial.
                if (StartVial > EndVial)
                {
                    for (var i = StartVial; i >= EndVial; i--)
                    {
                        yield return i;
                    }
                }
                else
                    for (var i = StartVial; i <= EndVial; i++)
                    {
                        yield return i;
                    }
            }
        }

        protected override string ToString()
        {
            // Formats as start-end, for example 3-7, which is the form ConstructFromString reads.
            return string.Format("{0}-{1}", StartVial, EndVial);
        }
    }
}
