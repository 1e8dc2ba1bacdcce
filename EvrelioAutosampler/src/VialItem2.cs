using System;
using System.Collections.Generic;

namespace EvrelioAutosampler
{
    /// <summary>
    /// Vial item base class
    /// </summary>
    [Serializable]
    public abstract class VialItem
    {
        /// <summary>
        /// Gets vials
        /// </summary>
        public abstract IEnumerable<int> Vials { get; }

        /// <summary>
        /// Makes string representation of vial
        /// </summary>
        /// <returns></returns>
        protected abstract string ToString();
    }

    /// <summary>
    /// Concrete vial
    /// </summary>
    [Serializable]
    public class ConcreteVial : VialItem
    {
        /// <summary>
        /// Gets or sets number
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Gets vials
        /// </summary>
        public override IEnumerable<int> Vials
        {
            // A concrete vial always yields exactly one number, so flattening treats it like a
            // one-element range.
            get { yield return Number; }
        }

        /// <summary>
        /// Makes string representation of vial
        /// </summary>
        /// <returns></returns>
        protected override string ToString()
        {
            // Produces the same text form ToVialsString writes for a single vial.
            return Number.ToString();
        }
    }
}
