/*
 * Describes vial selections by the vial numbers they expand to; SamplerPlugin.AnalysesCount
 * flattens each active analysis's items, repeated once per cycle, into these numbers.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LiquidAutosampler
{
    [Serializable]
    public abstract class VialItem
    {
        public abstract IEnumerable<int> Vials { get; }

        protected abstract string ToString();
    }

    [Serializable]
    public class ConcreteVial : VialItem
    {
        /// <summary>
        /// Vial number
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Вернуть список номеров флаконов.
        /// </summary>
        public override IEnumerable<int> Vials
        {
            get
            {
                // Yields exactly one number, so a ConcreteVial counts as one analysis per cycle.
                yield return Number;
            }
        }

        protected override string ToString()
        {
            return Number.ToString();
        }
    }
}
