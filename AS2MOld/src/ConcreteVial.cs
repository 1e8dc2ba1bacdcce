/*
 * A single vial whose Vials sequence yields just its Number, with the number as its text form.
 */
using System;
using System.Collections.Generic;

namespace AS2MOld
{
    [Serializable]
    public class ConcreteVial : VialItem
    {
        public Int32 Number { get; set; }

        public override IEnumerable<Int32> Vials
        {
            get { yield return Number; }
        }

        protected override String ToString()
        {
            return Number.ToString();
        }
    }
}
