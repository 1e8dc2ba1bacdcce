using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Список чисел (коэффициенты градуировки и их погрешности)</summary>
    [Serializable]
    [DataContract]
    public class Doubles : Items<double>
    {
        public Doubles()
        {
        }

        /// <summary>
        /// Values are added in enumeration order; a null sequence throws NullReferenceException
        /// before anything is added.
        /// </summary>
        public Doubles(IEnumerable<double> values)
        {
            foreach (var value in values) Add(value);
        }
    }
}
